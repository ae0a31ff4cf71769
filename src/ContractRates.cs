/*
 * Code-behind for a contract rates page with fields for a contact's details, a rate section with
 * its dates and variable-rate bounds, a single rate with unit and dates, and quantity and total
 * ranges. It has no logic of its own: OnInit wires Page_Load to the Load event, and Page_Load does
 * nothing.
 */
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
	
	public class ContractRates : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// ASP.NET fills protected fields like these from controls in the page markup that have the
		/// same IDs. Renaming a field without renaming its markup control leaves the field null.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox id;
		protected Welririx.UI.Web.Controls.EditBox contactType;
		protected Welririx.UI.Web.Controls.EditBox lastName;
		protected Welririx.UI.Web.Controls.EditBox firstName;
		protected Welririx.UI.Web.Controls.EditBox middleName;
		protected Welririx.UI.Web.Controls.EditBox address;
		protected Welririx.UI.Web.Controls.EditBox address2;
		protected Welririx.UI.Web.Controls.EditBox city;
		protected Welririx.UI.Web.Controls.EditBox state;
		protected Welririx.UI.Web.Controls.EditBox zip;
		protected Welririx.UI.Web.Controls.EditBox phone;
		protected Welririx.UI.Web.Controls.EditBox fax;

		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.EditBox ebSection;
		protected Welririx.UI.Web.Controls.EditBox ebSubsection;
		protected Welririx.UI.Web.Controls.EditBox ebReference;
		protected Welririx.UI.Web.Controls.EditBox ebEffective;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.CheckBox cbVarRate;
		protected Welririx.UI.Web.Controls.EditBox ebMinRate;
		protected Welririx.UI.Web.Controls.EditBox ebMaxRate;
		protected Welririx.UI.Web.Controls.EditBox ebDesc;

		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		/// <summary>
		/// Rate and unit of measure, with the rate's own effective and expire dates, kept separate
		/// from the section dates in the group above.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox ebUOM;
		protected Welririx.UI.Web.Controls.EditBox ebRateEff;
		protected Welririx.UI.Web.Controls.EditBox ebRateExp;

		protected Welririx.UI.Web.Controls.GroupBox GroupBox4;
		protected Welririx.UI.Web.Controls.EditBox ebQtyFrom;
		protected Welririx.UI.Web.Controls.EditBox ebQtyTo;
		protected Welririx.UI.Web.Controls.EditBox ebTotalFrom;
		protected Welririx.UI.Web.Controls.EditBox ebTotalTo;
		protected Welririx.UI.Web.Controls.Button button3;
		
		/// <summary>
		/// Attached to Load in InitializeComponent, so it runs on every request, postbacks
		/// included; its body is empty.
		/// </summary>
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
			// InitializeComponent runs before base.OnInit, so the Load handler is attached before
			// the page reaches its load phase.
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
