/*
 * Code-behind for the contractor search user control, whose .ascx path ContractorPopupApplet
 * returns from PageUrl. It holds references to the search edit boxes, the ContractorList grid and
 * two of its columns, and only wires an empty Page_Load.
 */
using System;
using System.ComponentModel;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.ServerControls;
using Welririx.Core.SecurityModel;
using Welririx.Core.SecurityModel.AccessControl;
using Welririx.Core.SecurityModel.ACPermissions;
using Welririx.Core.Task;
using CommonParts;
using Welririx.UI.CommonParts;
using Welririx.UI.Diagnostics;
using Welririx.UI.Grid;
using Welririx.UI.Resource;
using Welririx.UI.Search;
using Welririx.UI.SiteMap;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Contract
{
    /// <summary>
    /// Abstract, so only a subclass such as the one ASP.NET generates from the .ascx markup can be
    /// instantiated.
    /// </summary>
    public abstract class ContractorSearch : System.Web.UI.UserControl
    {
        /// <summary>
        /// ASP.NET binds these fields to markup controls with matching IDs; a field stays null if
        /// the markup has no control with that ID.
        /// </summary>
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox contractorId;
        protected Welririx.UI.Web.Controls.EditBox lastName;
        protected Welririx.UI.Web.Controls.EditBox city;
        protected Welririx.UI.Web.Controls.EditBox state;
        protected Welririx.UI.Web.Controls.EditBox zip;
        protected Welririx.UI.Web.Controls.EditBox phone;
        protected Welririx.UI.Web.Controls.EditBox firstName;
        protected Welririx.UI.Web.Controls.EditBox middleName;
        protected Welririx.UI.Web.Controls.GridColumn gFirstName;
        protected Welririx.UI.Web.Controls.GridColumn gMI;
        protected Welririx.UI.Web.Controls.Grid ContractorList;
    
    
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Put user code to initialize the page here
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // base.OnInit runs after InitializeComponent, so Page_Load is attached before the
            // control's load phase.
            base.OnInit(e);
        }
    
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
    }
}
