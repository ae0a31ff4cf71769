// Stand-in for the Welririx framework: the applet base classes. An applet instance lives for one
// request; its session (state values, CompList, open view) lives until the applet is closed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.SecurityModel;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    [Flags]
    public enum PageValidationMode
    {
        None = 0,
        Delayed = 1,
        TrackControlState = 2,
        SkipApplets = 4
    }

    public class ViewContext
    {
        internal ViewContext(string sourceId)
        {
            SourceID = sourceId;
        }

        public string SourceID { get; private set; }
    }

    public class AppletContext
    {
        internal AppletContext(User user)
        {
            CurrentUser = user;
        }

        public User CurrentUser { get; private set; }
    }

    public class AppletSession
    {
        internal AppletSession(Type type, AppletSession parent, string callback)
        {
            AppletType = type;
            Parent = parent;
            Callback = callback;
            State = new Hashtable();
            CompList = new ComponentList();
            Invalid = new List<Control>();
        }

        public Type AppletType { get; private set; }
        internal AppletSession Parent { get; private set; }
        internal string Callback { get; private set; }
        internal Hashtable State { get; private set; }
        internal ComponentList CompList { get; private set; }
        internal View View { get; set; }
        internal bool Closed { get; set; }
        internal List<Control> Invalid { get; set; }
        internal PageValidationMode ValidationMode { get; set; }
        internal bool IsClean { get; set; }
        internal string SourceID { get; set; }
        internal object InfoKey { get; set; }
        internal string InfoComponent { get; set; }
    }

    /// <summary>Local strings and rules of an applet, from its .xmld file beside the views.</summary>
    internal static class AppletResources
    {
        private static readonly Dictionary<string, XmlDocument> s_Documents = new Dictionary<string, XmlDocument>();

        private static XmlDocument Document(string pagePath, Type applet)
        {
            string path = Path.Combine(pagePath, applet.Name + ".xmld");
            XmlDocument document;
            if (!s_Documents.TryGetValue(path, out document))
            {
                document = new XmlDocument();
                if (File.Exists(path))
                    document.Load(path);
                s_Documents[path] = document;
            }
            return document;
        }

        public static string GetString(string pagePath, Type applet, string key)
        {
            XmlNode node = Document(pagePath, applet).SelectSingleNode("//String[@id='" + key + "']");
            return node == null ? key : node.InnerText;
        }

        public static string Rule(string pagePath, Type applet, string group, string id)
        {
            XmlElement node = Document(pagePath, applet).SelectSingleNode("//RuleGroup[@name='" + group + "']/Rule[@id='" + id + "']") as XmlElement;
            return node == null ? null : node.GetAttribute("method");
        }
    }

    public class VisualApplet
    {
        private AppletSession m_Session;
        private PortalClient m_Client;

        internal void Bind(AppletSession session, PortalClient client)
        {
            m_Session = session;
            m_Client = client;
        }

        internal AppletSession Session { get { return m_Session; } }
        internal PortalClient Client { get { return m_Client; } }

        #region Framework properties

        public ComponentList CompList { get { return m_Session.CompList; } }
        public string PagePath { get { return m_Client.PagePath; } }
        protected virtual string PageUrl { get { return ""; } }
        public User CurrentUser { get { return m_Client.User; } }
        public AppletContext Context { get { return new AppletContext(m_Client.User); } }
        public ViewContext VContext { get { return new ViewContext(m_Session.SourceID); } }

        public Controls.Page Page
        {
            get { return m_Session.View != null ? m_Session.View.Root : m_Client.DetachedPage; }
        }

        public PageValidationMode PageValidationMode
        {
            get { return m_Session.ValidationMode; }
            set { m_Session.ValidationMode = value; }
        }

        public bool IsClean
        {
            get { return m_Session.IsClean; }
            set { m_Session.IsClean = value; }
        }

        #endregion

        #region Life cycle

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        public virtual Result InitView()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual Result RetrieveStateSettings()
        {
            return Result.Success;
        }

        protected virtual void SaveStateSettings(bool final)
        {
            SaveStateSettings();
        }

        protected virtual void SaveStateSettings()
        {
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        internal Result DoSetDefaultValues() { return SetDefaultValues(); }
        internal Result DoRetrieveStateSettings() { return RetrieveStateSettings(); }
        internal void DoSaveStateSettings() { SaveStateSettings(true); }
        internal void DoCleanUpStateSettings() { CleanUpStateSettings(); }
        internal virtual Result DoInitialLoad(string id) { return InitialLoad(); }

        #endregion

        #region Components, state and strings

        public object NewComponent(string name)
        {
            return ServerApplication.NewComponent(name, CurrentUser);
        }

        public object NewComponent(string name, object user)
        {
            return ServerApplication.NewComponent(name, user);
        }

        public T NewComponent<T>()
        {
            return ServerApplication.NewComponent<T>();
        }

        public void SaveStateValue(string name, object value)
        {
            m_Session.State[name] = value;
        }

        public object GetStateValue(string name)
        {
            return m_Session.State[name];
        }

        public void ClearStateValue(string name)
        {
            m_Session.State.Remove(name);
        }

        public Result LoadLocalString(ref string value, string key)
        {
            value = LoadLocalString(key);
            return Result.Success;
        }

        public string LoadLocalString(string key)
        {
            return AppletResources.GetString(PagePath, GetType(), key);
        }

        public bool HasRight(int right)
        {
            return CurrentUser.HasRight(right);
        }

        #endregion

        #region Views

        public Result SetViewPage(string url)
        {
            return m_Client.OpenView(this, url, false, null);
        }

        public Result OpenWindow(string url, int width, int height)
        {
            return m_Client.OpenView(this, url, false, null);
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            return m_Client.OpenView(this, url, true, title);
        }

        public Result ReturnToHomePage()
        {
            return m_Client.CloseSession(m_Session, null, false);
        }

        public Result CloseModalView()
        {
            return m_Client.CloseSession(m_Session, new object[0], true);
        }

        public Result CloseModalView(bool returnValues, params object[] values)
        {
            return m_Client.CloseSession(m_Session, values, true);
        }

        public Result CloseView(bool returnValues, params object[] values)
        {
            return m_Client.CloseSession(m_Session, values, true);
        }

        public Result CallChildApplet(string name, EventDelegate callback, params object[] args)
        {
            return m_Client.StartApplet(name, m_Session, callback == null ? null : callback.Method.Name, args);
        }

        public bool ValidatePageControls()
        {
            foreach (Control control in m_Session.Invalid)
                Page.AddCommand(new CmdSetValidationMsg(control.ID, "'" + Binder.GetControlValue(control) + "' is not a valid value"));
            return m_Session.Invalid.Count == 0;
        }

        public Result ValidateChildApplets()
        {
            return Result.Success;
        }

        #endregion

        #region Controls

        internal Control Root
        {
            get { return m_Session.View == null ? null : m_Session.View.Root; }
        }

        public Control FindControl(string id)
        {
            return ControlFinder.Find(Root, id);
        }

        public T FindControl<T>(string id) where T : Control
        {
            return FindControl(id) as T;
        }

        public string GetDecoratedName(string name)
        {
            Control control = ControlFinder.FindDecorated(Root, name);
            return control == null ? name : control.ID;
        }

        public object GetControlValue(string id)
        {
            Control control = FindControl(id);
            return control == null ? null : Binder.GetControlValue(control);
        }

        public T GetControlValue<T>(string id)
        {
            return (T)GetControlValue(id);
        }

        public object GetControlValueContaining(string name)
        {
            Control control = ControlFinder.FindContaining(Root, name);
            return control == null ? null : Binder.GetControlValue(control);
        }

        public object GetControlValContaining(string name)
        {
            return GetControlValueContaining(name);
        }

        public void SetControlValueContaining(string name, object value)
        {
            Control control = ControlFinder.FindContaining(Root, name);
            if (control != null)
                Binder.SetControlValue(control, value);
        }

        #endregion

        #region Messages

        public Result SetValidationMessage(string id, string message)
        {
            return Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(id), message));
        }

        public Result OpenMessageBox(string text)
        {
            return m_Client.ShowMessage(m_Session, text, false, null);
        }

        public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type)
        {
            return m_Client.ShowMessage(m_Session, text, type == CmdShowMessageBox.MessageBoxType.ErrorYesNo, null);
        }

        public Result OpenMessageBox(string text, EventDelegate callback, CmdShowMessageBox.MessageBoxButton buttons)
        {
            return m_Client.ShowMessage(m_Session, text, buttons == CmdShowMessageBox.MessageBoxButton.YesNo, callback);
        }

        public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
        {
            return m_Client.ShowMessage(m_Session, text, type == CmdShowMessageBox.MessageBoxType.ErrorYesNo, callback);
        }

        public Result OpenErrorBox(Exception ex)
        {
            return m_Client.ShowMessage(m_Session, "Error: " + ex.Message, false, null);
        }

        #endregion
    }

    public class ChildVisualApplet : VisualApplet
    {
    }

    public class InfoViewerApplet : ChildVisualApplet
    {
        public virtual Result InitView(object key)
        {
            return Result.Success;
        }

        protected Result InitInfoViewer(object key, string componentId)
        {
            Session.InfoKey = key;
            Session.InfoComponent = componentId;
            return Result.Success;
        }

        protected virtual Result InitialLoad(string id)
        {
            return Result.Success;
        }

        internal override Result DoInitialLoad(string id)
        {
            return InitialLoad(id);
        }

        /// <summary>Fills a tab page with a user control, then runs InitialLoad(tab page id).</summary>
        public Result FillTab(string tabControl, string tabPage, string url)
        {
            TabControl tabs = FindControl(tabControl) as TabControl;
            Control page = tabs == null ? null : ControlFinder.Find(tabs, tabPage);
            if (page == null)
                return Result.Failure("No tab page " + tabPage + " in " + tabControl);
            tabs.SelectedPage = page.ID;
            return Client.LoadInto(this, page, url);
        }

        /// <summary>Shows a user control in a container, found by its ClientID or id.</summary>
        public Result SwapView(string id, string url)
        {
            Control container = FindControl(id);
            if (container == null)
                return Result.Failure("No control " + id + " to swap");
            return Client.LoadInto(this, container, url);
        }

        public void UpdateGridStates()
        {
            if (Session.View != null)
                Binder.ToControls(Session.View.Root, CompList, true);
        }

        public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            return Move(val, true);
        }

        public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            return Move(val, false);
        }

        /// <summary>Loads the info viewer's component with the next or the previous key.</summary>
        private Result Move(object current, bool next)
        {
            BusinessComponent component = CompList.GetByID(Session.InfoComponent) as BusinessComponent;
            if (component == null)
                return Result.Failure("No component " + Session.InfoComponent);
            int key = Converter.CastToInt(current);
            int found = 0;
            foreach (int candidate in DataStore.Table(component.GetType().FullName).Keys)
            {
                if (next ? candidate > key && found == 0 : candidate < key)
                    found = candidate;
            }
            if (found == 0)
                return Result.Success;
            component.Key = found;
            Session.InfoKey = found;
            Result result = component.LoadByKey();
            UpdateGridStates();
            return result;
        }
    }
}
