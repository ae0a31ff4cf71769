// Stand-in for the Welririx framework's sign-in: the signed-in user and the rights it holds.
using System.Collections.Generic;

namespace Welririx.Core.SecurityModel
{
    public class User
    {
        private readonly HashSet<int> m_Rights;

        public User(string name, params int[] rights)
        {
            Name = name;
            m_Rights = new HashSet<int>(rights);
        }

        public string Name { get; private set; }

        public bool HasRight(int right)
        {
            return m_Rights.Contains(right);
        }
    }
}
