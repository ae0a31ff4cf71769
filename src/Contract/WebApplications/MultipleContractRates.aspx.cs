using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.Contract
{
	/// <summary>
	/// Summary description for MultipleContractRates.
	/// </summary>
	public class MultipleContractRates : Welririx.UI.Web.Controls.Page
    {
        #region Protected Members

        /// <summary>
        /// Each field name has to match its control ID in MultipleContractRates.aspx for ASP.NET to
        /// bind the control to it.
        /// </summary>
        protected GroupBox GroupBox1;
        protected EditBox ebSection;
        protected EditBox ebReference;
        protected Tree trSection;
        protected NavigationBar navBar;
        protected Button btnSearch;
        protected Button btnSelect;
        protected EditBox ebSearch;
        protected GroupBox Groupbox2;
        protected EditBox ebSubSection;

        #endregion Protected Members

        #region Event Handlers

        private void Page_Load(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP+ Windows Form Designer.
            //
            InitializeComponent();
            // The Load handler is wired before base.OnInit, so it is in place when the page later
            // raises Load.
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
