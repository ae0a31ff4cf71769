using System;
using System.Web;

using Welririx.UI.Web.Controls;

namespace Welririx.Contract {
  /// <summary>
  /// Code-behind for the contract creation form, which CreateContractApplet shows through
  /// SetViewPage.
  /// </summary>
  public class CreateContract : Page {
    protected NavigationBar NavigationBar1;
    protected EditBox ebContractID;
    protected EditBox ebDescription;
    protected EditBox ebEffective;
    protected EditBox ebExpired;
    protected Button   button1;
    protected Button   button2;
    protected Button   button3;
    #region Web Form Designer generated code
    protected GroupArea  GACreateContract;

    private void Page_Load(object sender, System.EventArgs e) {
    }

    protected override void OnInit(EventArgs e) {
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
    private void InitializeComponent() {
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

  }
}
