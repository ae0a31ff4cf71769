// Stand-in for the Welririx framework: a collection of business components loaded from the in-memory store.
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IBusinessCollection : IEnumerable
    {
        int Count { get; }
        Result Load();
        Result Load(DBOperativeCollection operatives);
        void Clear();
    }

    public abstract class BusinessCollection : IBusinessCollection
    {
        private readonly List<BusinessComponent> m_Items = new List<BusinessComponent>();

        protected abstract Type ItemType { get; }

        internal string ParentReference { get; private set; }

        public int Count { get { return m_Items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        public void Clear()
        {
            m_Items.Clear();
        }

        /// <summary>The key filters of a collection; every item passes by default.</summary>
        protected virtual bool Accepts(BusinessComponent item)
        {
            return true;
        }

        public Result Load()
        {
            return Load(null);
        }

        /// <summary>Keeps the items whose loaded graph matches the operatives.</summary>
        public Result Load(DBOperativeCollection operatives)
        {
            m_Items.Clear();
            foreach (int key in new List<int>(DataStore.Table(ItemType.FullName).Keys))
            {
                BusinessComponent item = (BusinessComponent)Activator.CreateInstance(ItemType);
                item.Key = key;
                item.LoadByKey();
                if (Accepts(item) && (operatives == null || operatives.Matches(item)))
                    m_Items.Add(item);
            }
            return Result.Success;
        }

        internal void LoadChildren(string parentReference, int parentKey)
        {
            ParentReference = parentReference;
            m_Items.Clear();
            if (parentKey <= 1)
                return;
            foreach (KeyValuePair<int, Dictionary<string, object>> row in DataStore.Table(ItemType.FullName))
            {
                if ((int)row.Value[parentReference] != parentKey)
                    continue;
                BusinessComponent item = (BusinessComponent)Activator.CreateInstance(ItemType);
                item.Key = row.Key;
                item.LoadByKey();
                m_Items.Add(item);
            }
        }
    }

    public class BusinessCollection<T> : BusinessCollection where T : BusinessComponent
    {
        protected override Type ItemType { get { return typeof(T); } }
    }

    public class ComponentList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Add(object component, string id)
        {
            m_Components[id] = component;
        }

        public object GetByID(string id)
        {
            object component;
            m_Components.TryGetValue(id, out component);
            return component;
        }

        public T GetById<T>(string id)
        {
            return (T)GetByID(id);
        }

        public void Clear()
        {
            m_Components.Clear();
        }
    }
}
