using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.EnterpriseCommonData;
using Welririx.Common;
using Welririx.Contract;

namespace Welririx.Contract
{
	/// <summary>
	/// Page opened by ContractLineItemPopupApplet. The applet finds "ebSection", "ebReference",
	/// "ebSearch" and "trSection" by name, so those control IDs must stay as they are.
	/// </summary>
	public class ContractLineItemPopup : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebSection;
		protected Welririx.UI.Web.Controls.EditBox ebReference;
		protected Welririx.UI.Web.Controls.Tree trSection;
		protected Welririx.UI.Web.Controls.NavigationBar navBar;
		protected Welririx.UI.Web.Controls.Button btnSearch;
		protected Welririx.UI.Web.Controls.Button btnSelect;
		protected Welririx.UI.Web.Controls.EditBox ebSearch;
		protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
		protected Welririx.UI.Web.Controls.EditBox ebSubSection;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// Attaches the Load handler before handing off to base initialisation.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
