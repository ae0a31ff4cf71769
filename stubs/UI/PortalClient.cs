// Stand-in for the Welririx framework: the client side of the portal (the browser and its menus).
// Each operation is one request; it gives the lines that the user would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.SecurityModel;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    using Grid = Welririx.UI.Web.Controls.Grid;

    public class PortalClient
    {
        private class MessageBox
        {
            public AppletSession Session;
            public string Callback;
        }

        private readonly List<View> m_Windows = new List<View>();
        private readonly List<string> m_Output = new List<string>();
        private Dictionary<AppletSession, VisualApplet> m_Touched;
        private List<KeyValuePair<Controls.Page, Command>> m_Commands;
        private HashSet<Result> m_Reported;
        private MessageBox m_Message;

        public PortalClient(User user)
        {
            User = user;
            PagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Views");
            DetachedPage = new Controls.Page();
            DetachedPage.Client = this;
        }

        public User User { get; private set; }
        public string PagePath { get; private set; }
        internal Controls.Page DetachedPage { get; private set; }

        public View ActiveWindow
        {
            get { return m_Windows.Count == 0 ? null : m_Windows[m_Windows.Count - 1]; }
        }

        #region Host operations

        public List<string> Open(string applet, params object[] args)
        {
            return Request(() => StartApplet(applet, null, null, args));
        }

        public List<string> Set(string id, string value)
        {
            return Request(() =>
            {
                View view = Window();
                Control control = Find<Control>(view, id);
                if (!Binder.SetControlValue(control, value))
                    throw new InvalidOperationException(id + " takes no typed value");
                EditBox box = control as EditBox;
                return box != null && !string.IsNullOrEmpty(box.ChangeCommand) ? Fire(view, box.ChangeCommand) : null;
            });
        }

        public List<string> Click(string id)
        {
            return Request(() =>
            {
                View view = Window();
                Controls.Button button = Find<Controls.Button>(view, id);
                if (button.Command == "InfoNextButtonClicked" || button.Command == "InfoPreviousButtonClicked")
                    return Fire(view, button.Command, view.Session.InfoKey, false);
                return Fire(view, button.Command);
            });
        }

        public List<string> Select(string id, string key)
        {
            return Request(() =>
            {
                View view = Window();
                Control control = Find<Control>(view, id);
                if (control is Tree)
                {
                    Tree tree = (Tree)control;
                    Node(tree, key);
                    tree.State.ActionNodeId = key;
                    return string.IsNullOrEmpty(tree.SelectCommand) ? null : Fire(view, tree.SelectCommand);
                }
                Grid grid = control as Grid;
                if (grid == null)
                    throw new InvalidOperationException(id + " is no grid or tree");
                grid.State.SelectedKey = Row(grid, key).Key;
                return string.IsNullOrEmpty(grid.SelectCommand) ? null : Fire(view, grid.SelectCommand, grid.State.SelectedKey);
            });
        }

        /// <summary>The client asks for a node's children once, the first time it is expanded.</summary>
        public List<string> Expand(string id, string nodeId)
        {
            return Request(() =>
            {
                View view = Window();
                Tree tree = Find<Tree>(view, id);
                TreeNodeWeb node = Node(tree, nodeId);
                if (node.Expanded || !node.MightHaveChildren || string.IsNullOrEmpty(tree.ExpandCommand))
                    return null;
                node.Expanded = true;
                tree.State.ActionNodeId = nodeId;
                return Fire(view, tree.ExpandCommand);
            });
        }

        public List<string> Menu(string id, string nodeId, string text)
        {
            return Request(() =>
            {
                View view = Window();
                Tree tree = Find<Tree>(view, id);
                MenuCommand menu = Node(tree, nodeId).ContextMenu.Find(m => string.Equals(m.Text, text, StringComparison.OrdinalIgnoreCase));
                if (menu == null)
                    throw new InvalidOperationException("Node " + nodeId + " has no menu " + text);
                tree.State.ActionNodeId = nodeId;
                return Fire(view, menu.Command, menu.ServerRuleParameter);
            });
        }

        public List<string> Tab(string id, string page)
        {
            return Request(() =>
            {
                View view = Window();
                TabControl tabs = Find<TabControl>(view, id);
                if (!(ControlFinder.Find(tabs, page) is TabPage))
                    throw new InvalidOperationException(id + " has no tab page " + page);
                return SelectTab(BeginEvent(view), tabs, page);
            });
        }

        public List<string> Edit(string id, string key)
        {
            return GridRequest(id, key, (grid, row) => grid.EditCommand);
        }

        public List<string> Update(string id, string key, IDictionary<string, string> cells)
        {
            return GridRequest(id, key, (grid, row) =>
            {
                GridRow updated = new GridRow(row.Key);
                foreach (KeyValuePair<string, GridCell> cell in row.Cells)
                    updated.Cells[cell.Key] = new GridCell(cells.ContainsKey(cell.Key) ? cells[cell.Key] : cell.Value.Value);
                foreach (string column in cells.Keys)
                    if (!row.Cells.ContainsKey(column))
                        throw new InvalidOperationException(id + " has no column " + column);
                grid.State.UpdatedRows.Add(updated);
                grid.Rows[grid.Rows.IndexOf(row)] = updated;
                return grid.UpdateCommand;
            });
        }

        public List<string> Delete(string id, string key)
        {
            return GridRequest(id, key, (grid, row) =>
            {
                grid.State.DeletedKeys.Add(row.Key);
                grid.Rows.Remove(row);
                return grid.DeleteCommand;
            });
        }

        private List<string> GridRequest(string id, string key, Func<Grid, GridRow, string> prepare)
        {
            return Request(() =>
            {
                View view = Window();
                Grid grid = Find<Grid>(view, id);
                GridRow row = Row(grid, key);
                grid.State.UpdatedRows.Clear();
                grid.State.DeletedKeys.Clear();
                grid.State.SelectedKey = row.Key;
                string command = prepare(grid, row);
                if (string.IsNullOrEmpty(command))
                    throw new InvalidOperationException(id + " takes no such change");
                return Fire(view, command, row.Key);
            });
        }

        public List<string> Answer(string answer)
        {
            return Request(() =>
            {
                MessageBox message = m_Message;
                if (message == null)
                    throw new InvalidOperationException("No message box is open");
                m_Message = null;
                if (message.Callback == null || message.Session.Closed)
                    return null;
                return Invoke(Instance(message.Session), message.Callback, answer);
            });
        }

        /// <summary>The user closes the window: the applet ends and returns to its opener with no values.</summary>
        public List<string> Close()
        {
            return Request(() => CloseSession(Window().Session, null, true));
        }

        /// <summary>A record that another module writes: a contractor, a cost.</summary>
        public List<string> Record(string className, IDictionary<string, string> values)
        {
            return Request(() =>
            {
                Type type = ServerApplication.FindType(className);
                BusinessComponent component = type == null ? null : Activator.CreateInstance(type) as BusinessComponent;
                if (component == null)
                    throw new InvalidOperationException("No component " + className);
                foreach (KeyValuePair<string, string> value in values)
                    if (!Binder.SetPath(component, value.Key, value.Value))
                        throw new InvalidOperationException("'" + value.Value + "' is not a valid " + value.Key);
                Result result = component.Add();
                Report("recorded " + type.Name + " " + component.Key);
                return result;
            });
        }

        /// <summary>The open window: each control with its value, trees with their menus, grids as rows.</summary>
        public string Show()
        {
            View view = ActiveWindow;
            if (view == null)
                return "no window is open";
            StringBuilder text = new StringBuilder();
            text.AppendLine("window " + view.Name + " (" + view.Session.AppletType.Name + ")");
            HashSet<Control> hidden = new HashSet<Control>(ControlFinder.All(view.Root).OfType<TabPage>()
                .Where(p => ((TabControl)p.Parent).SelectedPage != p.ID).SelectMany(p => ControlFinder.All(p)));
            foreach (Control control in ControlFinder.All(view.Root).Where(c => !hidden.Contains(c)))
            {
                if (control is EditBox || control is Controls.CheckBox || control is Controls.Label || control is RadioButtonArray)
                    text.AppendLine("  " + control.ID + ": " + Converter.ToDisplay(Binder.GetControlValue(control))
                        + (control is RadioButtonArray ? "  (" + ((RadioButtonArray)control).Items + ")" : ""));
                else if (control is Controls.Button)
                    text.AppendLine("  [" + control.ID + "] " + ((Controls.Button)control).Text);
                else if (control is TabControl)
                    text.AppendLine("  tabs " + control.ID + ": " + string.Join(" ", ControlFinder.All(control).OfType<TabPage>()
                        .Select(p => p.ID == ((TabControl)control).SelectedPage ? "*" + p.ID + "*" : p.ID)));
                else if (control is Grid)
                {
                    Grid grid = (Grid)control;
                    text.AppendLine("  grid " + grid.ID + ": key | " + string.Join(" | ", grid.Columns.Select(c => c.ID)));
                    foreach (GridRow row in grid.Rows)
                        text.AppendLine("    " + row.Key + " | " + string.Join(" | ", grid.Columns.Select(c => row.Cells.ContainsKey(c.ID) ? Converter.ToDisplay(row.Cells[c.ID].Value) : "")));
                }
                else if (control is Tree)
                {
                    text.AppendLine("  tree " + control.ID + ":");
                    foreach (TreeNodeWeb root in ((Tree)control).AllRoots)
                        ShowNode(text, root, 2);
                }
            }
            return text.ToString().TrimEnd();
        }

        private static void ShowNode(StringBuilder text, TreeNodeWeb node, int depth)
        {
            text.AppendLine(new string(' ', depth * 2) + node.NodeId + " \"" + node.DisplayText + "\""
                + (node.ContextMenu.Count > 0 ? " [" + string.Join(", ", node.ContextMenu.Select(m => m.Text)) + "]" : ""));
            foreach (TreeNodeWeb child in node.Children)
                ShowNode(text, child, depth + 1);
        }

        #endregion

        #region Requests

        private List<string> Request(Func<Result> action)
        {
            int start = m_Output.Count;
            m_Touched = new Dictionary<AppletSession, VisualApplet>();
            m_Commands = new List<KeyValuePair<Controls.Page, Command>>();
            m_Reported = new HashSet<Result>();
            try
            {
                ReportFailure(action());
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            try
            {
                EndRequest();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
            m_Touched = null;
            m_Commands = null;
            return m_Output.GetRange(start, m_Output.Count - start);
        }

        /// <summary>Saves the state of every applet touched, shows the components in the controls, applies the page commands.</summary>
        private void EndRequest()
        {
            HashSet<AppletSession> done = new HashSet<AppletSession>();
            while (true)
            {
                AppletSession session = m_Touched.Keys.FirstOrDefault(s => !done.Contains(s));
                if (session != null)
                {
                    done.Add(session);
                    if (session.Closed)
                        continue;
                    m_Touched[session].DoSaveStateSettings();
                    if (session.View != null)
                        Binder.ToControls(session.View.Root, session.CompList, false);
                    continue;
                }
                if (m_Commands.Count == 0)
                    break;
                KeyValuePair<Controls.Page, Command> command = m_Commands[0];
                m_Commands.RemoveAt(0);
                View view = m_Windows.Find(w => w.Root == command.Key);
                string line = view == null ? null : command.Value.Apply(this, view);
                if (line != null)
                    Report(line);
            }
        }

        internal void Queue(Controls.Page page, Command command)
        {
            if (m_Commands == null)
                throw new InvalidOperationException("A page command outside a request");
            m_Commands.Add(new KeyValuePair<Controls.Page, Command>(page, command));
        }

        private void Report(string line)
        {
            m_Output.Add(line);
        }

        private void ReportError(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            Report("error: " + ex.Message);
        }

        private void ReportFailure(Result result)
        {
            if (result != null && result.HasFailed && m_Reported.Add(result))
                Report("failed: " + result.Description);
        }

        private View Window()
        {
            if (ActiveWindow == null)
                throw new InvalidOperationException("No window is open");
            return ActiveWindow;
        }

        private static T Find<T>(View view, string id) where T : Control
        {
            T control = ControlFinder.Find(view.Root, id) as T;
            if (control == null)
                throw new InvalidOperationException("No " + typeof(T).Name.ToLower() + " " + id + " in " + view.Name);
            return control;
        }

        private static TreeNodeWeb Node(Tree tree, string nodeId)
        {
            TreeNodeWeb node = tree.Find(nodeId);
            if (node == null)
                throw new InvalidOperationException("No node " + nodeId + " in " + tree.ID);
            return node;
        }

        private static GridRow Row(Grid grid, string key)
        {
            GridRow row = grid.FindRow(key);
            if (row == null)
                throw new InvalidOperationException("No row " + key + " in " + grid.ID);
            return row;
        }

        #endregion

        #region Applets

        /// <summary>The applet of a session for this request: a fresh instance, bound to its session.</summary>
        internal VisualApplet Instance(AppletSession session)
        {
            VisualApplet applet;
            if (!m_Touched.TryGetValue(session, out applet))
            {
                applet = (VisualApplet)Activator.CreateInstance(session.AppletType);
                applet.Bind(session, this);
                m_Touched[session] = applet;
                ReportFailure(applet.DoRetrieveStateSettings());
            }
            return applet;
        }

        /// <summary>Before an event the control values go into the components.</summary>
        private VisualApplet BeginEvent(View view)
        {
            VisualApplet applet = Instance(view.Session);
            view.Session.Invalid = Binder.ToComponents(view.Root, view.Session.CompList);
            return applet;
        }

        private Result Fire(View view, string command, params object[] args)
        {
            return Invoke(BeginEvent(view), command, args);
        }

        private static bool Converts(object[] args, ParameterInfo[] parameters, out object[] converted)
        {
            converted = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                if (!Converter.TryChangeType(args[i], parameters[i].ParameterType, out converted[i]))
                    return false;
            return true;
        }

        /// <summary>Calls a public method by name: one that takes params object[] gets the arguments as they are,
        /// another the first arguments that its parameters take, converted.</summary>
        internal Result Invoke(VisualApplet applet, string name, params object[] args)
        {
            MethodInfo method = null;
            for (Type type = applet.GetType(); method == null && type != null; type = type.BaseType)
                method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && (m.GetParameters().Length <= args.Length || IsParamArray(m)))
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null)
                throw new MissingMethodException(applet.GetType().Name + " has no method " + name);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values;
            if (IsParamArray(method))
                values = new object[] { args };
            else if (!Converts(args, parameters, out values))
                throw new ArgumentException("Wrong arguments for " + name);
            Result result = (Result)method.Invoke(applet, values);
            ReportFailure(result);
            return result;
        }

        private static bool IsParamArray(MethodInfo method)
        {
            ParameterInfo[] parameters = method.GetParameters();
            return parameters.Length == 1 && parameters[0].IsDefined(typeof(ParamArrayAttribute), false);
        }

        /// <summary>A new applet: SetDefaultValues(), then the InitView whose parameters the arguments convert to.</summary>
        internal Result StartApplet(string name, AppletSession parent, string callback, object[] args)
        {
            Type type = ServerApplication.FindType(name);
            if (type == null || !typeof(VisualApplet).IsAssignableFrom(type))
                return Result.Failure("No applet " + name);
            AppletSession session = new AppletSession(type, parent, callback);
            VisualApplet applet = (VisualApplet)Activator.CreateInstance(type);
            applet.Bind(session, this);
            m_Touched[session] = applet;
            Result result = applet.DoSetDefaultValues();

            object[] values = null;
            MethodInfo init = type.GetMethods().Where(m => m.Name == "InitView" && m.GetParameters().Length == args.Length)
                .OrderByDescending(m => m.GetParameters().Count(p => p.ParameterType == typeof(object) || args[p.Position] != null && p.ParameterType == args[p.Position].GetType()))
                .FirstOrDefault(m => Converts(args, m.GetParameters(), out values));
            if (init == null)
                return result + Result.Failure(type.Name + " has no InitView for " + args.Length + " arguments");
            Result initResult = (Result)init.Invoke(applet, values);
            ReportFailure(initResult);
            if (session.View == null && !session.Closed && initResult.HasFailed)
                session.Closed = true;
            return result + initResult;
        }

        internal Result OpenView(VisualApplet applet, string url, bool modal, string title)
        {
            Control root;
            try
            {
                root = ViewLoader.Load(url);
            }
            catch (ViewException ex)
            {
                return Result.Failure(ex.Message);
            }
            Controls.Page page = root as Controls.Page;
            if (page == null)
            {
                page = new Controls.Page();
                page.ID = root.ID;
                page.Controls.Add(root);
            }
            page.Client = this;
            AppletSession session = applet.Session;
            if (session.View != null)
                m_Windows.Remove(session.View);
            session.View = new View(Path.GetFileName(url), page, session);
            m_Windows.Add(session.View);
            Report((modal ? "modal window opened: " : "window opened: ") + session.View.Name + (string.IsNullOrEmpty(title) ? "" : " \"" + title + "\""));

            Result result = applet.DoInitialLoad(page.ID);
            foreach (TabControl tabs in ControlFinder.All(page).OfType<TabControl>().ToList())
            {
                TabPage first = ControlFinder.All(tabs).OfType<TabPage>().FirstOrDefault();
                if (first != null)
                    result += SelectTab(applet, tabs, first.ID);
            }
            return result;
        }

        /// <summary>Selecting a tab calls the applet's swap rule for the tab page.</summary>
        private Result SelectTab(VisualApplet applet, TabControl tabs, string page)
        {
            tabs.SelectedPage = page;
            applet.Session.SourceID = tabs.ID;
            string rule = AppletResources.Rule(PagePath, applet.GetType(), "SwapRules", page);
            return rule == null ? Result.Success : Invoke(applet, rule, page);
        }

        /// <summary>Loads a user control into a container of the open view, then runs InitialLoad(container id).</summary>
        internal Result LoadInto(VisualApplet applet, Control container, string url)
        {
            Control control;
            try
            {
                control = ViewLoader.Load(url);
            }
            catch (ViewException ex)
            {
                return Result.Failure(ex.Message);
            }
            container.Controls.Clear();
            container.Controls.Add(control);
            return applet.DoInitialLoad(container.ID);
        }

        internal Result CloseSession(AppletSession session, object[] values, bool callBack)
        {
            if (session.Closed)
                return Result.Success;
            string shown = values == null || values.Length == 0 ? "" : ", values handed back: " + string.Join(", ", values.Select(v => Converter.CastToString(v)));
            if (session.View != null)
            {
                m_Windows.Remove(session.View);
                Report("window closed: " + session.View.Name + shown);
                session.View = null;
            }
            else
                Report(session.AppletType.Name + " closed" + shown);
            session.Closed = true;
            Instance(session).DoCleanUpStateSettings();
            if (callBack && session.Parent != null && session.Callback != null && !session.Parent.Closed)
                return Invoke(Instance(session.Parent), session.Callback, values ?? new object[0]);
            return Result.Success;
        }

        internal Result ShowMessage(AppletSession session, string text, bool yesNo, Events.EventDelegate callback)
        {
            m_Message = new MessageBox { Session = session, Callback = callback == null ? null : callback.Method.Name };
            Report("message: " + text + (yesNo ? " [Yes/No]" : " [OK]"));
            return Result.Success;
        }

        #endregion
    }
}
