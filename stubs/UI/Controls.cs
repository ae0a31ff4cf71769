// Stand-in for the Welririx framework: the web controls, built on System.Web's.
// Attributes of a view's tag set these properties; Field binds a control to a CompList
// component's property ("CompId.Prop.Prop"), SearchField makes it a search field ("Class.Prop").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        internal PortalClient Client { get; set; }

        /// <summary>Queues a page command; it is applied to the open view at the end of the request.</summary>
        public Result AddCommand(Command command)
        {
            if (Client == null)
                return Result.Failure("No view is open for " + command.GetType().Name);
            Client.Queue(this, command);
            return Result.Success;
        }
    }

    public class EditBox : TextBox
    {
        public string Field { get; set; }
        public string SearchField { get; set; }
        public string ChangeCommand { get; set; }
    }

    public class CheckBox : System.Web.UI.WebControls.CheckBox
    {
        public string Field { get; set; }
        public string SearchField { get; set; }
    }

    public class Label : System.Web.UI.WebControls.Label
    {
        public string Field { get; set; }
    }

    public class Button : System.Web.UI.WebControls.Button
    {
        public string Command { get; set; }
    }

    public class GroupBox : Panel
    {
    }

    public class GroupArea : Panel
    {
    }

    public class SearchGridLayout : Panel
    {
    }

    public class UserControlContainer : Panel
    {
    }

    public class TabControl : Panel
    {
        public string SelectedPage { get; set; }
    }

    public class TabPage : Panel
    {
        public string Text { get; set; }
    }

    public class NavigationBar : Panel
    {
        /// <summary>The bar's buttons; removing one takes it off the view.</summary>
        public NavigationItems Items
        {
            get { return new NavigationItems(this); }
        }
    }

    public class NavigationItems : IEnumerable
    {
        private readonly NavigationBar m_Bar;

        internal NavigationItems(NavigationBar bar)
        {
            m_Bar = bar;
        }

        public IEnumerator GetEnumerator()
        {
            List<Button> buttons = new List<Button>();
            foreach (Control control in m_Bar.Controls)
                if (control is Button)
                    buttons.Add((Button)control);
            return buttons.GetEnumerator();
        }

        public void Remove(Button button)
        {
            m_Bar.Controls.Remove(button);
        }
    }

    public class RadioButtonArray : WebControl
    {
        public string Field { get; set; }
        /// <summary>The options' values, separated by commas.</summary>
        public string Items { get; set; }
        public string SelectedValue { get; set; }
    }

    public class GridColumn : WebControl
    {
        public string Field { get; set; }
        public string Text { get; set; }
    }

    public class Grid : WebControl
    {
        private GridState m_State = new GridState();
        private List<GridRow> m_Rows = new List<GridRow>();

        public string Field { get; set; }
        public string Component { get; set; }
        public string KeyField { get; set; }
        public string SelectCommand { get; set; }
        public string EditCommand { get; set; }
        public string UpdateCommand { get; set; }
        public string DeleteCommand { get; set; }

        public GridState State { get { return m_State; } }
        public List<GridRow> Rows { get { return m_Rows; } }

        public IEnumerable<GridColumn> Columns
        {
            get
            {
                foreach (Control control in Controls)
                    if (control is GridColumn)
                        yield return (GridColumn)control;
            }
        }

        /// <summary>Fills the rows from the components: the key and each column's bound property value.</summary>
        internal bool Filled { get; private set; }

        public void Fill(IEnumerable components)
        {
            Filled = true;
            m_State.MustRefresh = false;
            m_Rows = new List<GridRow>();
            foreach (object component in components)
            {
                GridRow row = new GridRow(Binder.GetPath(component, KeyField));
                foreach (GridColumn column in Columns)
                    row.Cells[column.ID] = new GridCell(Binder.GetPath(component, column.Field));
                m_Rows.Add(row);
            }
        }

        public GridRow FindRow(string key)
        {
            return m_Rows.Find(r => Converter.CastToString(r.Key) == key);
        }
    }

    public class GridState
    {
        public GridState()
        {
            UpdatedRows = new List<GridRow>();
            DeletedKeys = new List<object>();
        }

        public object SelectedKey { get; set; }
        public List<GridRow> UpdatedRows { get; private set; }
        public List<object> DeletedKeys { get; private set; }
        internal bool MustRefresh { get; set; }

        public Result AcceptEdits()
        {
            UpdatedRows.Clear();
            return Result.Success;
        }

        public Result Refresh(bool refresh)
        {
            MustRefresh = refresh;
            return Result.Success;
        }
    }

    public class GridRow
    {
        public GridRow(object key)
        {
            Key = key;
            Cells = new Dictionary<string, GridCell>(StringComparer.OrdinalIgnoreCase);
        }

        public object Key { get; private set; }
        public Dictionary<string, GridCell> Cells { get; private set; }
    }

    public class GridCell
    {
        public GridCell(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }

    public class MenuCommand
    {
        public MenuCommand(string text, string command)
        {
            Text = text;
            Command = command;
        }

        public string Text { get; private set; }
        public string Command { get; private set; }
        public string ServerRuleParameter { get; set; }
    }

    public class TreeNodeWeb
    {
        public TreeNodeWeb(string nodeId, string displayText)
        {
            NodeId = nodeId;
            ID = nodeId;
            DisplayText = displayText;
            ContextMenu = new List<MenuCommand>();
            Children = new List<TreeNodeWeb>();
            MightHaveChildren = true;
        }

        public string NodeId { get; private set; }
        public string ID { get { return NodeId; } set { NodeId = value; } }
        public string DisplayText { get; set; }
        public List<MenuCommand> ContextMenu { get; private set; }
        public List<TreeNodeWeb> Children { get; private set; }
        public bool IsInitiallyExpanded { get; set; }
        public string IconUrl { get; set; }
        public bool IsSortedByText { get; set; }
        public bool MightHaveChildren { get; set; }
        internal bool Expanded { get; set; }

        public TreeNodeWeb Find(string nodeId)
        {
            if (NodeId == nodeId)
                return this;
            foreach (TreeNodeWeb child in Children)
            {
                TreeNodeWeb found = child.Find(nodeId);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal bool Remove(string nodeId)
        {
            if (Children.RemoveAll(c => c.NodeId == nodeId) > 0)
                return true;
            foreach (TreeNodeWeb child in Children)
                if (child.Remove(nodeId))
                    return true;
            return false;
        }
    }

    public class TreeSelectionState
    {
        public string ActionNodeId { get; set; }
    }

    /// <summary>A tree: its root node holds the nodes the applet adds; the roots that commands add stand beside it.</summary>
    public class Tree : WebControl
    {
        private readonly TreeNodeWeb m_Root = new TreeNodeWeb("", "");
        private readonly List<TreeNodeWeb> m_Roots = new List<TreeNodeWeb>();
        private readonly TreeSelectionState m_State = new TreeSelectionState();

        public string SelectCommand { get; set; }
        public string ExpandCommand { get; set; }

        public TreeNodeWeb RootNode { get { return m_Root; } }
        public List<TreeNodeWeb> Roots { get { return m_Roots; } }
        public TreeSelectionState State { get { return m_State; } }

        public TreeNodeWeb Find(string nodeId)
        {
            foreach (TreeNodeWeb root in AllRoots)
            {
                TreeNodeWeb found = root.Find(nodeId);
                if (found != null)
                    return found;
            }
            return null;
        }

        public IEnumerable<TreeNodeWeb> AllRoots
        {
            get
            {
                if (m_Root.DisplayText.Length > 0 || m_Root.Children.Count > 0)
                    yield return m_Root;
                foreach (TreeNodeWeb root in m_Roots)
                    yield return root;
            }
        }

        internal bool Remove(string nodeId)
        {
            if (m_Roots.RemoveAll(r => r.NodeId == nodeId) > 0)
                return true;
            foreach (TreeNodeWeb root in AllRoots)
                if (root.Remove(nodeId))
                    return true;
            return false;
        }
    }
}
