namespace Welririx.Contract
{
    using System;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using Welririx.UI.Web.Controls;
    
    /// <summary>
    ///		Summary description for RatesDetails.
    ///	</summary>
    public class RatesDetails : System.Web.UI.UserControl
    {
        #region Protected Members
        /// <summary>
        /// Fields bind to controls with the same ID in the markup. ebMinRate shares the ID that
        /// SaveLineItem uses for its min and max rate message.
        /// </summary>
        protected EditBox ebSection;
        protected EditBox ebSubsection;
        protected EditBox ebReference;
        protected EditBox ebEffective;
        protected EditBox ebExpireDate;
        protected CheckBox cbVarRate;
        protected EditBox ebMinRate;
        protected EditBox ebMaxRate;
        protected EditBox ebDesc;
        protected GroupBox GroupBox2;
        protected EditBox ebRate;
        protected EditBox ebUOM;
        protected EditBox ebRateEff;
        protected EditBox ebRateExp;
        protected EditBox ebQtyFrom;
        protected EditBox ebQtyTo;
        protected EditBox ebTotalFrom;
        protected EditBox ebTotalTo;
        protected GroupBox GroupBox4;
        protected GroupBox GroupBox3;
        #endregion Protected Members
	
        #region Event Handlers

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #endregion Event Handlers
		
        #region Web Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so Page_Load is already attached when
            // the control raises Load.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
