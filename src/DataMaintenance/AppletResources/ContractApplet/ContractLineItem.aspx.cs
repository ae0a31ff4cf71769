/*
 * Declares the code-behind for a contract line item form. Protected fields hold the controls of
 * the same names in its markup: edit boxes for description, effective and expiry dates, section,
 * subsection, reference and minimum and maximum rate, a rate check box, a group box, a navigation
 * bar and three buttons. No behaviour is added beyond an empty Load handler.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.EnterpriseCommonData;
using Welririx.Contract;

namespace Welririx.Contract
{
	public class ContractLineItem : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.EditBox ebEffective;
		protected Welririx.UI.Web.Controls.EditBox ebExpired;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebSection;
		protected Welririx.UI.Web.Controls.EditBox ebSubSection;
		protected Welririx.UI.Web.Controls.EditBox ebReference;
		protected Welririx.UI.Web.Controls.EditBox ebMinRate;
		protected Welririx.UI.Web.Controls.EditBox ebMaxRate;
		protected Welririx.UI.Web.Controls.CheckBox cbVarRate;
		protected Welririx.UI.Web.Controls.Button button3;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		

		#region Web 窗体设计器生成的代码

		/// <summary>
		/// InitializeComponent runs during initialisation, so Page_Load is attached before the Load
		/// event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器
		///		修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
