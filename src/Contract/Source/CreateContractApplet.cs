/*
 * Builds a new service contract, shows the create page and, on save, refuses a contract ID that
 * already exists before adding the contract. SetDefaultValues stores a fresh contract in CompList
 * under the "ServiceContract" key, and OnSaveContract reads it back by that key, so it depends on
 * SetDefaultValues having run first.
 */
using System.Web;
using Welririx.Core;
using Welririx.Core.Web;
using Welririx.Logging;
using Welririx.Core.Message;
using Welririx.Core.Resources;
using Welririx.Core.Query;
using Welririx.Core.Business;
using Welririx.Core.Business.Query;
using Welririx.Module.CommECM.Business;
using Welririx.UI.Web.Fields;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;
using Welririx.Business;

namespace  Welririx.Contract {
  public class CreateContractApplet : VisualApplet {
    protected const string m_SVCCT = "ServiceContract";

    #region SetDefault
    protected override Result SetDefaultValues() {
      Result lresult = base.SetDefaultValues();

      if (CompList != null) {

        IServiceContract svcCt = (IServiceContract) NewComponent("Welririx.Contract.ServiceContract");
        if (svcCt != null) {
          CompList.Add(svcCt, m_SVCCT);
        }
      }
      return lresult;
    }
    #endregion

    #region InitView
    public override Result InitView() {
      Result lResult = Result.Success;

      lResult = SetViewPage(PagePath + "/CreateContract.aspx");
      return lResult;
    }
    #endregion

    #region OnSaveContract
    public Result OnSaveContract() {
      Result lResult = Result.Success;
      bool lbSave = true;

      IServiceContract svcCtNew = (IServiceContract) CompList.GetByID(m_SVCCT);
      if (svcCtNew != null) {
        // Check for duplicates
        IServiceContract svcCtDup = (IServiceContract) NewComponent("Welririx.Contract.ServiceContract");
        if (svcCtDup != null) {
          svcCtDup.ContractID = svcCtNew.ContractID;

          lResult = svcCtDup.LoadByID();

          // A failed lookup blocks saving and its failed result is returned; any result other than
          // no-data-found means the ID is taken.
          if (lResult.HasFailed) {
            lbSave = false;
          }
          else if (!lResult.IsNoDataFound) {
            string lsMessage = "DuplicateID";
            LoadLocalString(ref lsMessage, lsMessage);

            // The localized message is attached to the contract ID field.
            SetValidationMessage("ebContractID", lsMessage);
            lbSave = false;
          }
        }

        if (lbSave) {
          lResult = svcCtNew.AddServiceContract();

          // The viewer opens with the new contract's key only after the add succeeded.
          if (lResult.IsSuccess) {
            lResult += ReturnToHomePage();
            lResult += CallChildApplet("Welririx.Contract.ContractInfoViewerApplet", null, new object[] { svcCtNew.ContractKey });
          }
        }
      }
      return lResult;
    }
    #endregion

  }
}
