// Stand-in for the Welririx framework: query operatives, evaluated against loaded components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator
    {
        Equals, Equal = Equals, Eq = Equals,
        Like,
        LessThanEqualTo, LessThanOrEqual = LessThanEqualTo, Lte = LessThanEqualTo,
        GreaterThanEqualTo, GreaterThanOrEqual = GreaterThanEqualTo,
        Gt,
        IsNull,
        IsTrue
    }

    public enum Concatinator
    {
        None, And, AND = And, Or, OR = Or
    }

    public interface IDBOperative
    {
        Concatinator Outer { get; }
        bool Matches(object component);
    }

    public class IDOperativeByCommonID : IDBOperative
    {
        private readonly string m_Path;
        private readonly ComparisonOperator m_Operator;
        private readonly object m_Value;

        public IDOperativeByCommonID(string group, string path, ComparisonOperator op, object value)
        {
            m_Path = path;
            m_Operator = op;
            m_Value = value;
        }

        public IDOperativeByCommonID(string group, string path, ComparisonOperator op)
            : this(group, path, op, null)
        {
        }

        public Concatinator Outer { get { return Concatinator.And; } }

        /// <summary>The path starts with the component's class name; a collection on the path matches when any item does.</summary>
        public bool Matches(object component)
        {
            string[] parts = m_Path.Split('.');
            return Walk(component, parts, 1);
        }

        private bool Walk(object value, string[] parts, int index)
        {
            if (index == parts.Length || value == null)
                return Compare(index == parts.Length ? value : null);
            if (value is IBusinessCollection)
            {
                foreach (object item in (IEnumerable)value)
                    if (Walk(item, parts, index))
                        return true;
                return false;
            }
            PropertyInfo property = value.GetType().GetProperty(parts[index], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                throw new ArgumentException("Unknown property " + parts[index] + " in " + m_Path);
            return Walk(property.GetValue(value, null), parts, index + 1);
        }

        private static bool IsNullValue(object value)
        {
            return value == null || (value is string && ((string)value).Trim().Length == 0)
                || (value is DateTime && (DateTime)value == NullDefault.DateTimeDefault);
        }

        private bool Compare(object leaf)
        {
            if (leaf is BusinessComponent)
                leaf = ((BusinessComponent)leaf).Key;
            if (m_Operator == ComparisonOperator.IsNull)
                return IsNullValue(leaf);
            if (m_Operator == ComparisonOperator.IsTrue)
                return !IsNullValue(leaf);
            if (m_Value == null || leaf == null || (leaf is DateTime && IsNullValue(leaf)))
                return false;
            if (m_Operator == ComparisonOperator.Like)
            {
                string pattern = "^" + Regex.Escape(Converter.CastToString(m_Value)).Replace("%", ".*").Replace("_", ".") + "$";
                return Regex.IsMatch(Converter.CastToString(leaf), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            object value;
            if (!Converter.TryChangeType(m_Value, leaf.GetType(), out value))
                return false;
            int comparison = leaf is string ? string.CompareOrdinal((string)leaf, (string)value) : ((IComparable)leaf).CompareTo(value);
            switch (m_Operator)
            {
                case ComparisonOperator.Equals: return comparison == 0;
                case ComparisonOperator.LessThanEqualTo: return comparison <= 0;
                case ComparisonOperator.GreaterThanEqualTo: return comparison >= 0;
                case ComparisonOperator.Gt: return comparison > 0;
            }
            return false;
        }
    }

    public class IDOpNestCollection : IDBOperative
    {
        private readonly DBOperativeCollection m_Operatives;
        private readonly Concatinator m_Inner;
        private readonly Concatinator m_Outer;

        public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
        {
            m_Operatives = operatives;
            m_Inner = inner;
            m_Outer = outer;
        }

        public Concatinator Outer { get { return m_Outer; } }

        public bool Matches(object component)
        {
            if (m_Inner != Concatinator.Or)
                return m_Operatives.Matches(component);
            foreach (IDBOperative op in m_Operatives)
                if (op.Matches(component))
                    return true;
            return m_Operatives.Count == 0;
        }
    }

    /// <summary>Operatives joined by And; a nest whose outer concatinator is Or is joined by Or.</summary>
    public class DBOperativeCollection : List<IDBOperative>
    {
        public bool Matches(object component)
        {
            bool matches = true;
            for (int i = 0; i < Count; i++)
            {
                if (i > 0 && this[i].Outer == Concatinator.Or)
                    matches = matches || this[i].Matches(component);
                else
                    matches = matches && this[i].Matches(component);
            }
            return matches;
        }
    }

    public class SqlBuilder
    {
        private readonly DBOperativeCollection m_Wheres = new DBOperativeCollection();

        public DBOperativeCollection WhereOperatives { get { return m_Wheres; } }

        public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID operative)
        {
            m_Wheres.Add(operative);
        }
    }
}
