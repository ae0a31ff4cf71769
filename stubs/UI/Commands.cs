// Stand-in for the Welririx framework: page commands, applied to the open view and reported to the host.
using System.Web.UI;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    public abstract class Command
    {
        /// <summary>Applies the command to the view; gives the line that the host shows.</summary>
        internal abstract string Apply(PortalClient client, View view);

        internal static Tree FindTree(View view, string id)
        {
            Tree tree = ControlFinder.Find(view.Root, id) as Tree;
            if (tree == null)
                throw new System.InvalidOperationException("No tree " + id + " in " + view.Name);
            return tree;
        }
    }

    public class CmdAddRootTreeNode : Command
    {
        private readonly string m_Tree;
        private readonly TreeNodeWeb m_Node;

        public CmdAddRootTreeNode(string tree, TreeNodeWeb node)
        {
            m_Tree = tree;
            m_Node = node;
        }

        internal override string Apply(PortalClient client, View view)
        {
            FindTree(view, m_Tree).Roots.Add(m_Node);
            return null;
        }
    }

    public class CmdAddTreeNode : Command
    {
        private readonly string m_Tree;
        private readonly string m_Parent;
        private readonly TreeNodeWeb m_Node;

        public CmdAddTreeNode(string tree, string parentNodeId, TreeNodeWeb node, bool select)
        {
            m_Tree = tree;
            m_Parent = parentNodeId;
            m_Node = node;
        }

        internal override string Apply(PortalClient client, View view)
        {
            TreeNodeWeb parent = FindTree(view, m_Tree).Find(m_Parent);
            if (parent == null)
                return "tree " + m_Tree + ": no node " + m_Parent + " to add " + m_Node.NodeId + " under";
            parent.Children.Add(m_Node);
            parent.Expanded = true;
            return null;
        }
    }

    public class CmdTreeDeleteNode : Command
    {
        private readonly string m_Tree;
        private readonly string m_Node;

        public CmdTreeDeleteNode(string tree, string nodeId)
        {
            m_Tree = tree;
            m_Node = nodeId;
        }

        internal override string Apply(PortalClient client, View view)
        {
            FindTree(view, m_Tree).Remove(m_Node);
            return null;
        }
    }

    public class CmdTreeReplaceNode : Command
    {
        private readonly string m_Tree;
        private readonly string m_Node;
        private readonly TreeNodeWeb m_New;

        public CmdTreeReplaceNode(string tree, string nodeId, TreeNodeWeb node)
        {
            m_Tree = tree;
            m_Node = nodeId;
            m_New = node;
        }

        internal override string Apply(PortalClient client, View view)
        {
            TreeNodeWeb old = FindTree(view, m_Tree).Find(m_Node);
            if (old == null)
                return "tree " + m_Tree + ": no node " + m_Node + " to replace";
            old.DisplayText = m_New.DisplayText;
            old.ContextMenu.Clear();
            old.ContextMenu.AddRange(m_New.ContextMenu);
            return "tree " + m_Tree + ": node " + m_Node + " is now \"" + m_New.DisplayText + "\"";
        }
    }

    public class CmdSetControlValue : Command
    {
        private readonly string m_Control;
        private readonly string m_Value;

        public CmdSetControlValue(string control, string value)
        {
            m_Control = control;
            m_Value = value;
        }

        internal override string Apply(PortalClient client, View view)
        {
            Control control = ControlFinder.Find(view.Root, m_Control);
            if (control == null)
                return "no control " + m_Control + " to set";
            Binder.SetControlValue(control, m_Value);
            return null;
        }
    }

    public class CmdSetValidationMsg : Command
    {
        private readonly string m_Control;
        private readonly string m_Message;

        public CmdSetValidationMsg(string control, string message)
        {
            m_Control = control;
            m_Message = message;
        }

        internal override string Apply(PortalClient client, View view)
        {
            return "validation " + m_Control + ": " + m_Message;
        }
    }

    public class CmdUpdateRecordSuccess : Command
    {
        internal override string Apply(PortalClient client, View view)
        {
            client.CloseSession(view.Session, null, true);
            return null;
        }
    }

    public class CmdShowMessageBox
    {
        public enum MessageBoxButton
        {
            OK,
            YesNo,
            Yes,
            No
        }

        public enum MessageBoxType
        {
            Information,
            Error,
            ErrorYesNo
        }
    }
}
