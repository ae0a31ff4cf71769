/*
 * Drives a modal dialog that copies an existing service contract into a new one. InitView loads
 * the source contract into a throwaway component. It copies the description, dates and comments
 * into the component held in CompList, which the DuplicateContract page edits. OnDuplicate rejects
 * a contract ID that already exists. It then adds the new contract in one transaction and,
 * depending on the rbaOptions choice, copies the source's line items alone or line items with
 * their rates. The source key is kept in applet state between round trips because OnDuplicate
 * reloads the source from it.
 */
using System;
using System.Web;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Exceptions;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Common;
using Welririx.UI.Web.Controls;

using Welririx.Contract;

namespace Welririx.Contract
{
    /// <summary>
    /// Summary description for DuplicateContractApplet.
    /// </summary>
    public class DuplicateContractApplet : ChildVisualApplet    
    {
        #region Protected Members

        /// <summary>
        /// ID of the new contract component in CompList.
        /// </summary>
        protected const string m_SRVCCT = "ServiceContract";
        /// <summary>
        /// Key of the contract being copied, set by InitView and restored from state on each
        /// postback.
        /// </summary>
        protected int m_ContractKey = 1;

        #endregion Protected Members

        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();
            //Retrieve any values we saved to the state and restore them
            this.m_ContractKey = (int)this.GetStateValue("_ContractKey");
            return result;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
            //Save any values we want on round trips to the server
            this.SaveStateValue("_ContractKey", this.m_ContractKey);           
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            //Any values we want to clean up
            this.ClearStateValue("_ContractKey");
        }

        protected override Result SetDefaultValues()
        {
            //Put any default value setting here
            //The should set all translatable text, control status', and
            //other default values.
            //LoadComponent should always be used to load data.
            Result result = Result.Success;
            try
            {
                result = base.SetDefaultValues();
                if (this.CompList != null)
                {
                    // Leftover components are removed so the list holds only the new contract
                    // component.
                    this.CompList.Clear();
                }
                //Create and add a new instance of the ServiceContract Comp to the Complist
                //For use by the applet
                this.CompList.Add(this.NewComponent("Welririx.Contract.ServiceContract", this.Context.CurrentUser), m_SRVCCT);
                
            }
            catch (Exception ex)
            {
                this.OpenErrorBox(ex);
            }
            return result;
        }

        public Result InitView(int ContractKey)
        {
            Result result = Result.Success;
            this.m_ContractKey = ContractKey;

            // The source is loaded into a separate component outside CompList, so the editable new
            // contract is not overwritten by the load.
            IServiceContract oldComp = (IServiceContract)this.NewComponent("Welririx.Contract.ServiceContract");
            IServiceContract newComp = (IServiceContract)this.CompList.GetByID(m_SRVCCT);
            if (newComp != null && oldComp != null)
            {
                oldComp.ContractKey = ContractKey;
                result = oldComp.LoadByKey();
                // If the source key finds no data, the window is not opened and the no-data result
                // is returned.
                if (!result.IsNoDataFound)
                {
                    // Only header fields are carried over; the contract ID is not copied, so the
                    // user enters a new one on the page.
                    newComp.ContractDescription = oldComp.ContractDescription;
                    newComp.EffectiveDate = oldComp.EffectiveDate;
                    newComp.ExpireDate = oldComp.ExpireDate;
                    newComp.Comments = oldComp.Comments;
                    string sTitle = "WindowTitleDuplicate";
                    result += this.LoadLocalString(ref sTitle, sTitle);
                    result = this.OpenModalWindow(this.PagePath + "/DuplicateContract.aspx", 625, 436, sTitle);
                }
            }
            return result;
        }

        public Result OnDuplicate()
        {
            Result result = Result.Success;

            if (this.ValidatePageControls())
            {
                result = this.ValidateChildApplets();
                if (result.IsSuccess && result.Severity == ResultSeverity.Success)
                {
                    // The source is loaded again here because the component used in InitView is
                    // not kept between requests.
                    IServiceContract oldComp = (IServiceContract)this.NewComponent("Welririx.Contract.ServiceContract");
                    IServiceContract newComp = (IServiceContract)this.CompList.GetByID(m_SRVCCT);

                    //Don't include any line items or rates
                    if (oldComp != null && newComp != null)
                    {

                        // Line items already on the new component are emptied before the add, so
                        // child rows come only from the copy loops below.
                        newComp.ContractLineItems.Clear();
                        oldComp.ContractKey = m_ContractKey;
                        result = oldComp.LoadByKey();
                        // The selected option decides what is copied. "LineItems" copies line
                        // items, "Rates" copies line items plus each one's rates, and any other
                        // value copies only the contract header.
                        string value = (string)this.GetControlValueContaining("rbaOptions");
                        bool bAdd = true;

                        // The entered ContractID is looked up in a third component. Any result
                        // other than no-data counts as a clash, is flagged on the ebContractID
                        // field, and nothing is added.
                        IServiceContract duplicateCheck = (IServiceContract)this.NewComponent("Welririx.Contract.ServiceContract");
                        if (duplicateCheck != null)
                        {
                            duplicateCheck.ContractID = newComp.ContractID;
                            result = duplicateCheck.LoadByID();
                            if (!result.IsNoDataFound)
                            {                                
                                string sMsg = "DuplicateID";
                                this.LoadLocalString(ref sMsg, sMsg);
                                this.SetValidationMessage("ebContractID", sMsg);
                                bAdd = false;
                            }
                        }
                        if (bAdd)
                        {
                            // The contract, its line items and their rates all run under the
                            // "SaveContract" transaction on newComp, so a failed child add can
                            // undo the header as well.
                            result = newComp.BeginTransaction("SaveContract");
                            if (result.IsSuccess)
                            {
                                newComp.ProcessCollectionsRecursively = true;
                                // An unset effective date, equal to NullDefault.DateTimeDefault,
                                // is replaced with today's date from the server.
                                if (newComp.EffectiveDate == NullDefault.DateTimeDefault)
                                {
                                    newComp.EffectiveDate = ServerApplication.GetDateToday();
                                }
                                result = newComp.Add();
                                if (result.IsSuccess)
                                {
                                    if (value == "LineItems")
                                    {                                        
                                        // One line-item component is reused for every copy. Clear
                                        // resets it, CopyFrom takes the source values, and the
                                        // contract key is pointed at the new contract before Add.
                                        IServiceContractLineItem newLine = (IServiceContractLineItem)this.NewComponent("Welririx.Contract.ServiceContractLineItem");
                                        if (newLine != null)
                                        {
                                            foreach (IServiceContractLineItem oldLine in oldComp.ContractLineItems)
                                            {                                                
                                                newLine.Clear();
                                                newLine.CopyFrom(oldLine, false);
                                                newLine.Contract.ContractKey = newComp.ContractKey;                                                
                                                result += newLine.Add();                                                
                                                // The first failed add stops the loop, and the
                                                // failure then leads to the rollback below.
                                                if (!result.IsSuccess)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (value == "Rates")
                                    {                                        
                                        IServiceContractLineItem newLine = (IServiceContractLineItem)this.NewComponent("Welririx.Contract.ServiceContractLineItem");
                                        IServiceContractRate newRate = (IServiceContractRate)this.NewComponent("Welririx.Contract.ServiceContractRate");
                                        if (newLine != null && newRate != null)
                                        {
                                            foreach (IServiceContractLineItem oldLine in oldComp.ContractLineItems)
                                            {                                                
                                                newLine.Clear();
                                                newLine.CopyFrom(oldLine, false);
                                                newLine.Contract.ContractKey = newComp.ContractKey;
                                                result += newLine.Add();                                                
                                                if (!result.IsSuccess)
                                                {
                                                    break;
                                                }
                                                // Each rate is tied to the line item just added,
                                                // whose key newLine holds after Add, and to the new
                                                // contract; newRate is reused the same way as
                                                // newLine.
                                                foreach (IServiceContractRate oldRate in oldLine.ServicesRates)
                                                {                                                    
                                                    newRate.Clear();                                                    
                                                    newRate.CopyFrom(oldRate, false);
                                                    newRate.ContractLineItem.ContractLineItemKey = newLine.ContractLineItemKey;
                                                    newRate.Contract.ContractKey = newLine.Contract.ContractKey;                                                    
                                                    result = newRate.Add();                                                    
                                                    if (!result.IsSuccess)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // A rate failure breaks only the inner loop, so this
                                                // check stops the outer loop too.
                                                if (!result.IsSuccess)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Commit or rollback is chosen by the result left after all
                                // copying has run.
                                if (result.IsSuccess)
                                {
                                    result += newComp.CommitTransaction("SaveContract");
                                }
                                else
                                {                                    
                                    result += newComp.RollBackTransaction("SaveContract");
                                }
                            }
                            // On success the user gets a confirmation and the dialog closes;
                            // otherwise it stays open and the result is returned.
                            if (result.IsSuccess)
                            {
                                string msg = "DuplicateSuccess";
                                this.LoadLocalString(ref msg, msg);
                                this.OpenMessageBox(msg);
                                result += this.CloseModalView();
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
