using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Welririx.Contract;
using Welririx.UI.Web.Controls;

namespace Welririx.Contract
{
    /// <summary>
    /// Summary description for DuplicateContract.
    /// </summary>
    public class DuplicateContract : Welririx.UI.Web.Controls.Page
    {
        #region Protected Members
			
        /// <summary>
        /// Field names match the control IDs the duplicate applet reads by name, such as
        /// ebContractID and rbaOptions. Renaming a control means renaming it in the applet too.
        /// </summary>
        protected NavigationBar NavigationBar1;
        protected EditBox ebContractID;
        protected EditBox ebDescription;
        protected EditBox ebEffective;
        protected EditBox ebExpired;
        protected Button button1;
        protected Button button2;
        protected Button button3;
        protected RadioButtonArray rbaOptions;
        protected Label Label1;
        protected GroupArea GACreateContract;

        #endregion Protected Members

        #region Event Handlers
		
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #endregion Event Handlers

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP+ Windows Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first, so the Load handler is attached before base
            // initialisation.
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
        #endregion
    }
}
