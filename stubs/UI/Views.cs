// Stand-in for the Welririx framework: views (.aspx, .ascx) built as ASP.NET builds them,
// control look-ups, and the binding of controls to CompList components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    using Grid = Welririx.UI.Web.Controls.Grid;

    /// <summary>An open window: the page and the applet session it belongs to.</summary>
    public class View
    {
        internal View(string name, Controls.Page page, AppletSession session)
        {
            Name = name;
            Root = page;
            Session = session;
        }

        public string Name { get; private set; }
        public Controls.Page Root { get; private set; }
        public AppletSession Session { get; private set; }
    }

    public class ViewException : Exception
    {
        public ViewException(string message) : base(message)
        {
        }
    }

    internal static class ViewLoader
    {
        private static readonly Dictionary<Type, Type> s_Subclasses = new Dictionary<Type, Type>();

        /// <summary>Builds the control of a view file: an instance of its Inherits class holding a control for each tag with an id.</summary>
        public static Control Load(string path)
        {
            string name = Path.GetFileName(path);
            if (!File.Exists(path))
                throw new ViewException("view " + name + " not found");
            string text = File.ReadAllText(path);
            Match inherits = Regex.Match(text, "<%@[^%]*Inherits=\"([^\"]+)\"[^%]*%>", RegexOptions.IgnoreCase);
            Type type = inherits.Success ? ServerApplication.FindType(inherits.Groups[1].Value) : null;
            if (type == null)
                throw new ViewException("view " + name + ": class " + (inherits.Success ? inherits.Groups[1].Value : "(no Inherits)") + " not found");
            // Only an abstract Inherits class gets a run-time subclass here, and a concrete one is
            // created as it is, whereas ASP.NET compiles a generated subclass for every page and
            // user control.
            Control root = (Control)Activator.CreateInstance(type.IsAbstract ? Subclass(type) : type);
            root.ID = Path.GetFileNameWithoutExtension(name);

            // Code blocks between <% and %> are dropped and markup text outside controls is not
            // kept, whereas ASP.NET compiles code blocks into the page and turns such text into
            // literal controls.
            XmlTextReader reader = new XmlTextReader(new StringReader("<view>" + Regex.Replace(text, "<%.*?%>", "", RegexOptions.Singleline) + "</view>"));
            reader.Namespaces = false;
            Stack<Control> parents = new Stack<Control>();
            parents.Push(root);
            Stack<bool> pushed = new Stack<bool>();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    bool empty = reader.IsEmptyElement;
                    Control control = CreateControl(reader, name);
                    if (control != null)
                        parents.Peek().Controls.Add(control);
                    if (!empty)
                    {
                        pushed.Push(control != null);
                        if (control != null)
                            parents.Push(control);
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && pushed.Count > 0 && pushed.Pop())
                    parents.Pop();
            }

            foreach (FieldInfo field in Fields(root.GetType()))
            {
                Control control = ControlFinder.Find(root, field.Name);
                if (control != null && field.FieldType.IsInstanceOfType(control) && control.ID.Equals(field.Name, StringComparison.OrdinalIgnoreCase))
                    field.SetValue(root, control);
            }
            // Only the root's OnInit and OnLoad run, once, whereas the ASP.NET page life cycle
            // raises Init and Load for each control in the tree.
            Raise(root, "OnInit");
            Raise(root, "OnLoad");
            return root;
        }

        private static Control CreateControl(XmlTextReader reader, string view)
        {
            int colon = reader.Name.IndexOf(':');
            string id = reader.GetAttribute("id") ?? reader.GetAttribute("ID");
            // A prefixed tag without an id gives no control here and its children go to the
            // enclosing control, whereas ASP.NET still builds a server control for such a tag.
            if (colon < 0 || id == null)
                return null;
            string typeName = reader.Name.Substring(colon + 1);
            Type type = typeof(Grid).Assembly.GetType("Welririx.UI.Web.Controls." + typeName, false, true);
            if (type == null)
                throw new ViewException("view " + view + ": no control type " + typeName);
            Control control = (Control)Activator.CreateInstance(type);
            control.ID = id;
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                PropertyInfo property = type.GetProperty(reader.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object value;
                if (property != null && property.CanWrite && property.Name != "ID" && Converter.TryChangeType(reader.Value, property.PropertyType, out value))
                    property.SetValue(control, value, null);
            }
            reader.MoveToElement();
            return control;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(Control); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (typeof(Control).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        private static void Raise(Control control, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>As ASP.NET does for an abstract code-behind class: a run-time subclass.</summary>
        private static Type Subclass(Type type)
        {
            Type subclass;
            if (!s_Subclasses.TryGetValue(type, out subclass))
            {
                AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(type.Name + "_view"), AssemblyBuilderAccess.Run);
                TypeBuilder builder = assembly.DefineDynamicModule(type.Name + "_view").DefineType(type.Name + "_ascx", TypeAttributes.Public, type);
                builder.DefineDefaultConstructor(MethodAttributes.Public);
                subclass = builder.CreateType();
                s_Subclasses[type] = subclass;
            }
            return subclass;
        }
    }

    /// <summary>Control look-ups, case-insensitive, in page order, inside user controls too.</summary>
    public static class ControlFinder
    {
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control control in root.Controls)
            {
                yield return control;
                foreach (Control inner in All(control))
                    yield return inner;
            }
        }

        public static Control Find(Control root, string id)
        {
            if (root == null || id == null)
                return null;
            foreach (Control control in All(root))
                if (string.Equals(control.ID, id, StringComparison.OrdinalIgnoreCase) || string.Equals(control.ClientID, id, StringComparison.OrdinalIgnoreCase))
                    return control;
            return null;
        }

        /// <summary>The control whose id is the name or ends in "_name".</summary>
        public static Control FindDecorated(Control root, string name)
        {
            if (root == null)
                return null;
            foreach (Control control in All(root))
                if (control.ID != null && (control.ID.Equals(name, StringComparison.OrdinalIgnoreCase) || control.ID.EndsWith("_" + name, StringComparison.OrdinalIgnoreCase)))
                    return control;
            return null;
        }

        /// <summary>The control whose id is the name, else ends in it, else contains it.</summary>
        public static Control FindContaining(Control root, string name)
        {
            if (root == null)
                return null;
            for (int pass = 0; pass < 3; pass++)
                foreach (Control control in All(root))
                {
                    string id = control.ID == null ? "" : control.ID.ToLowerInvariant();
                    string n = name.ToLowerInvariant();
                    if (pass == 0 ? id == n : pass == 1 ? id.EndsWith(n) : id.Contains(n))
                        return control;
                }
            return null;
        }
    }

    /// <summary>Moves values between controls and the CompList's components.</summary>
    public static class Binder
    {
        private static PropertyInfo Property(object target, string name)
        {
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                throw new ArgumentException("No property " + name + " on " + target.GetType().Name);
            return property;
        }

        public static object GetPath(object target, string path)
        {
            foreach (string part in path.Split('.'))
            {
                if (target == null)
                    return null;
                target = Property(target, part).GetValue(target, null);
            }
            return target;
        }

        /// <summary>Sets a property by its path; false where the value does not convert.</summary>
        public static bool SetPath(object target, string path, object value)
        {
            int dot = path.LastIndexOf('.');
            if (dot >= 0)
                target = GetPath(target, path.Substring(0, dot));
            PropertyInfo property = Property(target, path.Substring(dot + 1));
            object converted;
            if (!Converter.TryChangeType(value, property.PropertyType, out converted))
                return false;
            property.SetValue(target, converted, null);
            return true;
        }

        public static string FieldOf(Control control)
        {
            PropertyInfo property = control.GetType().GetProperty("Field");
            return property == null || control is GridColumn ? null : property.GetValue(control, null) as string;
        }

        public static object GetControlValue(Control control)
        {
            if (control is EditBox) return ((EditBox)control).Text;
            if (control is Controls.CheckBox) return ((Controls.CheckBox)control).Checked;
            if (control is RadioButtonArray) return ((RadioButtonArray)control).SelectedValue;
            if (control is Controls.Label) return ((Controls.Label)control).Text;
            if (control is Grid) return ((Grid)control).State;
            if (control is Tree) return ((Tree)control).State;
            return null;
        }

        public static bool SetControlValue(Control control, object value)
        {
            if (control is Controls.CheckBox)
            {
                object check;
                if (!Converter.TryChangeType(value, typeof(bool), out check))
                    return false;
                ((Controls.CheckBox)control).Checked = (bool)check;
            }
            else if (control is EditBox)
                ((EditBox)control).Text = Converter.ToDisplay(value);
            else if (control is Controls.Label)
                ((Controls.Label)control).Text = Converter.ToDisplay(value);
            else if (control is RadioButtonArray)
                ((RadioButtonArray)control).SelectedValue = Converter.CastToString(value);
            else
                return false;
            return true;
        }

        private static object Component(ComponentList list, string field, out string rest)
        {
            int dot = field.IndexOf('.');
            rest = dot < 0 ? null : field.Substring(dot + 1);
            return list.GetByID(dot < 0 ? field : field.Substring(0, dot));
        }

        /// <summary>Control values into the components; gives the ids of the controls whose value does not convert.</summary>
        public static List<Control> ToComponents(Control root, ComponentList list)
        {
            List<Control> invalid = new List<Control>();
            foreach (Control control in All(root))
            {
                string field = FieldOf(control), rest = null;
                object component = field == null || control is Grid ? null : Component(list, field, out rest);
                if (component != null && rest != null && !SetPath(component, rest, GetControlValue(control)))
                    invalid.Add(control);
            }
            return invalid;
        }

        /// <summary>Components back to the controls: values shown; a grid is filled when it is new, when it is
        /// refreshed or when all grids are, else it keeps the rows that the client has.</summary>
        public static void ToControls(Control root, ComponentList list, bool refreshGrids)
        {
            foreach (Control control in All(root))
            {
                string field = FieldOf(control), rest = null;
                object component = field == null ? null : Component(list, field, out rest);
                if (component == null)
                    continue;
                object value = rest == null ? component : GetPath(component, rest);
                if (control is Grid)
                {
                    Grid grid = (Grid)control;
                    if (refreshGrids || !grid.Filled || grid.State.MustRefresh)
                        grid.Fill((IEnumerable)value);
                }
                else
                    SetControlValue(control, value);
            }
        }

        private static IEnumerable<Control> All(Control root)
        {
            return ControlFinder.All(root);
        }
    }
}
