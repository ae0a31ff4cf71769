// Stand-in for the Welririx framework's database: one in-memory store for the process.
using System.Collections.Generic;

namespace Welririx.Core.Data
{
    public static class DataStore
    {
        private class Snapshot
        {
            public string Name;
            public Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> Tables;
            public Dictionary<string, int> NextKeys;
        }

        private static Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> s_Tables = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
        private static Dictionary<string, int> s_NextKeys = new Dictionary<string, int>();
        private static readonly List<Snapshot> s_Transactions = new List<Snapshot>();
        public static SortedDictionary<int, Dictionary<string, object>> Table(string name)
        {
            SortedDictionary<int, Dictionary<string, object>> table;
            if (!s_Tables.TryGetValue(name, out table))
            {
                table = new SortedDictionary<int, Dictionary<string, object>>();
                s_Tables[name] = table;
            }
            return table;
        }

        /// <summary>Keys are given from 2 upward: 0 and 1 stand for "none".</summary>
        public static int NewKey(string table)
        {
            int key;
            if (!s_NextKeys.TryGetValue(table, out key))
                key = 2;
            s_NextKeys[table] = key + 1;
            return key;
        }

        public static void BeginTransaction(string name)
        {
            s_Transactions.Add(new Snapshot { Name = name, Tables = Copy(s_Tables), NextKeys = new Dictionary<string, int>(s_NextKeys) });
        }

        public static bool CommitTransaction(string name)
        {
            int index = s_Transactions.FindLastIndex(t => t.Name == name);
            if (index < 0)
                return false;
            s_Transactions.RemoveRange(index, s_Transactions.Count - index);
            return true;
        }

        /// <summary>Restores the store as it was when the transaction began.</summary>
        public static bool RollBackTransaction(string name)
        {
            int index = s_Transactions.FindLastIndex(t => t.Name == name);
            if (index < 0)
                return false;
            s_Tables = s_Transactions[index].Tables;
            s_NextKeys = s_Transactions[index].NextKeys;
            s_Transactions.RemoveRange(index, s_Transactions.Count - index);
            return true;
        }

        private static Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> Copy(Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> tables)
        {
            Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> copy = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
            foreach (KeyValuePair<string, SortedDictionary<int, Dictionary<string, object>>> table in tables)
            {
                SortedDictionary<int, Dictionary<string, object>> rows = new SortedDictionary<int, Dictionary<string, object>>();
                foreach (KeyValuePair<int, Dictionary<string, object>> row in table.Value)
                    rows[row.Key] = new Dictionary<string, object>(row.Value);
                copy[table.Key] = rows;
            }
            return copy;
        }
    }
}
