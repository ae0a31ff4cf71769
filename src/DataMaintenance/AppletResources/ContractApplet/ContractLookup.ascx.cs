/*
 * Declares the code-behind for a contract search user control. Protected fields hold its markup
 * controls: ID and description edit boxes, an effective-only check box, a grid with key, ID,
 * description, effective and expiry columns, a search grid layout, a navigation bar and five
 * buttons. It derives from the plain ASP.NET UserControl and adds no behaviour beyond an empty
 * Load handler.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.EnterpriseCommonData;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Search;

namespace Welririx.Contract
{
	/// <summary>
	///		Summary description for Lookup Page.
	/// </summary>
	public class ContractLookup : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebContractID;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.Grid gContracts;
		protected Welririx.UI.Web.Controls.GridColumn gcContractKey;
		protected Welririx.UI.Web.Controls.GridColumn gcID;
		protected Welririx.UI.Web.Controls.GridColumn gcDescription;
		protected Welririx.UI.Web.Controls.GridColumn gcEffective;
		protected Welririx.UI.Web.Controls.GridColumn gcExpire;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected Welririx.UI.Web.Controls.Button button5;
		protected Welririx.UI.Web.Controls.CheckBox cbEffOnly;
		protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;

		#region Web 窗体设计器生成的代码
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Attaches Page_Load during initialisation, before the control's Load event is raised.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
