using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.ServerControls;
using Welririx.Core.SecurityModel;
using Welririx.Core.SecurityModel.AccessControl;
using Welririx.Core.SecurityModel.ACPermissions;
using Welririx.Core.Task;
using Welririx.UI.CommonParts;
using Welririx.UI.Diagnostics;
using Welririx.UI.Grid;
using Welririx.UI.Resource;
using Welririx.UI.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using CommonParts;


namespace Welririx.Contract
{
	
	/// <summary>
	/// Popup web form. The fields must match control IDs in the markup, including the SearchEdit_
	/// prefix, or they stay null.
	/// </summary>
	public class ContractServicesPopup : Welririx.UI.Web.Controls.Page
	{
            protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
            protected Welririx.UI.Web.Controls.NavigationBar navBar;
            protected Welririx.UI.Web.Controls.Button btnSearch;
            protected Welririx.UI.Web.Controls.Button btnSelect;
            protected Welririx.UI.Web.Controls.Tree trTree;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebSection;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebSubsection;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebReference;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebContractor;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebContract;
            protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebSearch;
            protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
		
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// Put user code to initialize the page here
		}
		
		/// <summary>
		/// The Load handler is wired before base.OnInit, as the designer pattern requires.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
