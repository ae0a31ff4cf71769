// Stand-in for the Welririx framework: the search applet. Controls with SearchField="Class.Prop" and a
// value give the search's operatives; the grid with a Component attribute shows what the search loads.
using System;
using System.Collections;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    public class SearchApplet : ChildVisualApplet
    {
        private const string SV_SearchModal = "_SearchModal";

        public Result InitView(bool modal, string url)
        {
            return InitView(modal, true, url);
        }

        public Result InitView(bool modal, bool select, string url)
        {
            SaveStateValue(SV_SearchModal, modal);
            return modal ? OpenModalWindow(url, 0, 0, null) : OpenWindow(url, 0, 0);
        }

        private Grid ResultGrid
        {
            get
            {
                foreach (Control control in ControlFinder.All(Root))
                    if (control is Grid && !string.IsNullOrEmpty(((Grid)control).Component))
                        return (Grid)control;
                return null;
            }
        }

        public virtual Result PerformSearch()
        {
            return PerformSearch(null, false);
        }

        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Grid grid = ResultGrid;
            if (grid == null)
                return Result.Failure("No result grid");
            DBOperativeCollection operatives = wheres ?? new DBOperativeCollection();
            if (!substitute)
                operatives.AddRange(SearchOperatives());
            IBusinessCollection collection = (IBusinessCollection)NewComponent(grid.Component);
            Result result = collection.Load(operatives);
            grid.Fill(collection);
            return result;
        }

        protected Result GetSearchWheres(out SqlBuilder sql, out ArrayList keys)
        {
            sql = new SqlBuilder();
            keys = new ArrayList();
            sql.WhereOperatives.AddRange(SearchOperatives());
            return Result.Success;
        }

        /// <summary>Like with the value as typed for a text property, Eq otherwise.</summary>
        private DBOperativeCollection SearchOperatives()
        {
            DBOperativeCollection operatives = new DBOperativeCollection();
            foreach (Control control in ControlFinder.All(Root))
            {
                EditBox box = control as EditBox;
                if (box == null || string.IsNullOrEmpty(box.SearchField) || box.Text.Trim().Length == 0)
                    continue;
                bool text = LeafType(box.SearchField) == typeof(string);
                operatives.Add(new IDOperativeByCommonID("Search", box.SearchField, text ? ComparisonOperator.Like : ComparisonOperator.Equals, text ? box.Text : box.Text.Trim()));
            }
            return operatives;
        }

        private static Type LeafType(string path)
        {
            string[] parts = path.Split('.');
            Type type = ServerApplication.FindType(parts[0]);
            for (int i = 1; i < parts.Length && type != null; i++)
            {
                type = type.GetProperty(parts[i]).PropertyType;
                if (typeof(IBusinessCollection).IsAssignableFrom(type))
                    type = ServerApplication.FindType(type.Namespace + "." + type.Name.Substring(0, type.Name.Length - "Collection".Length));
            }
            return type;
        }

        /// <summary>Hands the selected row's key back.</summary>
        public virtual Result OnSelect()
        {
            Grid grid = ResultGrid;
            if (grid == null || grid.State.SelectedKey == null)
                return Result.Success;
            if ((bool)GetStateValue(SV_SearchModal))
                return CloseModalView(true, grid.State.SelectedKey);
            return CloseView(true, grid.State.SelectedKey);
        }
    }
}
