// Stand-in for the Welririx framework: the business component base over the in-memory store.
// A row keeps the component's scalar properties, the values of the small objects it owns
// ("UnitOfMeasure.Code") and the keys of the components it refers to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IBusinessComponent
    {
        bool ProcessCollectionsRecursively { get; set; }
        Result LoadByKey();
        Result Load();
        Result Add();
        Result Update();
        Result Delete();
        void Clear();
        void CopyFrom(IBusinessComponent other, bool copyKey);
        Result BeginTransaction(string name);
        Result CommitTransaction(string name);
        Result RollBackTransaction(string name);
    }

    public abstract class BusinessComponent : IBusinessComponent
    {
        private readonly Dictionary<string, BusinessCollection> m_Collections = new Dictionary<string, BusinessCollection>();
        private readonly Dictionary<string, object> m_Owned = new Dictionary<string, object>();

        protected abstract string KeyName { get; }

        public bool ProcessCollectionsRecursively { get; set; }

        public int Key
        {
            get { return (int)GetType().GetProperty(KeyName).GetValue(this, null); }
            set { GetType().GetProperty(KeyName).SetValue(this, value, null); }
        }

        private string TableName { get { return GetType().FullName; } }

        #region Members of the concrete components

        protected T Reference<T>(string name) where T : BusinessComponent, new()
        {
            return Owned<T>(name);
        }

        protected T Owned<T>(string name) where T : class, new()
        {
            object owned;
            if (!m_Owned.TryGetValue(name, out owned))
            {
                owned = new T();
                m_Owned[name] = owned;
            }
            return (T)owned;
        }

        /// <summary>The items that refer to this component by their reference of the given name, loaded on first use.</summary>
        protected T Children<T>(string name, string parentReference) where T : BusinessCollection, new()
        {
            BusinessCollection children;
            if (!m_Collections.TryGetValue(name, out children))
            {
                children = new T();
                children.LoadChildren(parentReference, Key);
                m_Collections[name] = children;
            }
            return (T)children;
        }

        #endregion

        #region Properties by kind

        private static bool IsScalar(Type type)
        {
            return type == typeof(string) || type == typeof(int) || type == typeof(decimal) || type == typeof(double)
                || type == typeof(DateTime) || type == typeof(bool);
        }

        private IEnumerable<PropertyInfo> Properties(Func<PropertyInfo, bool> kind)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.DeclaringType != typeof(BusinessComponent) && property.Name != KeyName && property.GetIndexParameters().Length == 0 && kind(property))
                    yield return property;
        }

        private IEnumerable<PropertyInfo> Scalars()
        {
            return Properties(p => p.CanWrite && IsScalar(p.PropertyType));
        }

        private IEnumerable<PropertyInfo> References()
        {
            return Properties(p => typeof(IBusinessComponent).IsAssignableFrom(p.PropertyType));
        }

        private IEnumerable<PropertyInfo> Collections()
        {
            return Properties(p => typeof(IBusinessCollection).IsAssignableFrom(p.PropertyType));
        }

        private IEnumerable<PropertyInfo> OwnedObjects()
        {
            return Properties(p => !p.CanWrite && !IsScalar(p.PropertyType) && !typeof(IBusinessComponent).IsAssignableFrom(p.PropertyType)
                && !typeof(IBusinessCollection).IsAssignableFrom(p.PropertyType));
        }

        #endregion

        #region Rows

        internal Dictionary<string, object> ToRow()
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            foreach (PropertyInfo property in Scalars())
                row[property.Name] = property.GetValue(this, null);
            foreach (PropertyInfo property in OwnedObjects())
            {
                object owned = property.GetValue(this, null);
                foreach (PropertyInfo inner in owned.GetType().GetProperties())
                    row[property.Name + "." + inner.Name] = inner.GetValue(owned, null);
            }
            foreach (PropertyInfo property in References())
                row[property.Name] = ((BusinessComponent)property.GetValue(this, null)).Key;
            return row;
        }

        private void FromRow(Dictionary<string, object> row, bool loadReferences)
        {
            m_Collections.Clear();
            foreach (PropertyInfo property in Scalars())
                property.SetValue(this, row[property.Name], null);
            foreach (PropertyInfo property in OwnedObjects())
            {
                object owned = property.GetValue(this, null);
                foreach (PropertyInfo inner in owned.GetType().GetProperties())
                    inner.SetValue(owned, row[property.Name + "." + inner.Name], null);
            }
            foreach (PropertyInfo property in References())
            {
                BusinessComponent reference = (BusinessComponent)property.GetValue(this, null);
                int key = (int)row[property.Name];
                if (!loadReferences)
                    reference.Key = key;
                else if (key > 1)
                {
                    reference.Key = key;
                    reference.LoadByKey();
                }
                else
                    reference.Clear();
            }
        }

        internal static Dictionary<string, object> FindRow(string table, int key)
        {
            Dictionary<string, object> row;
            DataStore.Table(table).TryGetValue(key, out row);
            return row;
        }

        /// <summary>Loads the first row of this component's table whose value of the property equals the value.</summary>
        protected Result LoadBy(string property, object value)
        {
            foreach (KeyValuePair<int, Dictionary<string, object>> row in DataStore.Table(TableName))
            {
                if (object.Equals(row.Value[property], value))
                {
                    Key = row.Key;
                    FromRow(row.Value, true);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        #endregion

        #region IBusinessComponent

        public Result LoadByKey()
        {
            Dictionary<string, object> row = FindRow(TableName, Key);
            if (row == null)
                return Result.NoDataFound;
            FromRow(row, true);
            return Result.Success;
        }

        public Result Load()
        {
            return LoadByKey();
        }

        public Result Add()
        {
            Key = DataStore.NewKey(TableName);
            DataStore.Table(TableName)[Key] = ToRow();
            return ProcessCollections(false);
        }

        public Result Update()
        {
            if (FindRow(TableName, Key) == null)
                return Result.NoDataFound;
            DataStore.Table(TableName)[Key] = ToRow();
            return ProcessCollections(false);
        }

        public virtual Result Delete()
        {
            Result result = ProcessCollections(true);
            if (FindRow(TableName, Key) == null)
                return result + Result.NoDataFound;
            DataStore.Table(TableName).Remove(Key);
            return result;
        }

        private Result ProcessCollections(bool delete)
        {
            Result result = Result.Success;
            if (!ProcessCollectionsRecursively)
                return result;
            if (delete)
            {
                foreach (PropertyInfo property in Collections())
                    property.GetValue(this, null);
            }
            foreach (BusinessCollection collection in m_Collections.Values)
            {
                foreach (BusinessComponent item in collection)
                {
                    item.ProcessCollectionsRecursively = true;
                    if (delete)
                    {
                        result += item.Delete();
                        continue;
                    }
                    ((BusinessComponent)item.GetType().GetProperty(collection.ParentReference).GetValue(item, null)).Key = Key;
                    result += FindRow(item.TableName, item.Key) != null ? item.Update() : item.Add();
                }
            }
            return result;
        }

        public void Clear()
        {
            Key = 0;
            m_Collections.Clear();
            foreach (PropertyInfo property in Scalars())
                property.SetValue(this, property.PropertyType == typeof(string) ? "" : property.PropertyType == typeof(DateTime) ? NullDefault.DateTimeDefault : Activator.CreateInstance(property.PropertyType), null);
            foreach (PropertyInfo property in OwnedObjects())
            {
                object owned = property.GetValue(this, null);
                foreach (PropertyInfo inner in owned.GetType().GetProperties())
                    inner.SetValue(owned, inner.PropertyType == typeof(string) ? "" : Activator.CreateInstance(inner.PropertyType), null);
            }
            foreach (PropertyInfo property in References())
                ((BusinessComponent)property.GetValue(this, null)).Clear();
        }

        /// <summary>Copies all but the key; references get the other's keys in their own instances.</summary>
        public void CopyFrom(IBusinessComponent other, bool copyKey)
        {
            BusinessComponent source = (BusinessComponent)other;
            FromRow(source.ToRow(), false);
            if (copyKey)
                Key = source.Key;
        }

        public Result BeginTransaction(string name)
        {
            DataStore.BeginTransaction(name);
            return Result.Success;
        }

        public Result CommitTransaction(string name)
        {
            return DataStore.CommitTransaction(name) ? Result.Success : Result.Failure("No transaction " + name);
        }

        public Result RollBackTransaction(string name)
        {
            return DataStore.RollBackTransaction(name) ? Result.Success : Result.Failure("No transaction " + name);
        }

        #endregion
    }
}
