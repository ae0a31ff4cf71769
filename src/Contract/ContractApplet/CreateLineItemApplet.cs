/*
 * Drives a modal dialog for adding or editing one line item of a service contract. A caller opens
 * it through one of the InitView overloads. Each overload records the contract key and the add or
 * edit mode, then opens ContractLineItem.aspx. Both values are saved to and restored from applet
 * state so they survive server round trips. SetDefaultValues puts one line-item component into
 * CompList under the "LineItem" key, and the other methods fetch it from there. Both save handlers
 * share SaveLineItem, which validates and then adds or updates; they differ only in whether the
 * dialog stays open afterwards.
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
    /// Summary description for CreateLineItemApplet.
    /// </summary>
    public class CreateLineItemApplet : ChildVisualApplet    
    {
        #region Protected Members

        /// <summary>
        /// ID under which the line-item component is stored in and looked up from CompList.
        /// </summary>
        protected const string m_LINEITEM = "LineItem";
        /// <summary>
        /// Contract the line item belongs to; SaveLineItem saves only when this is greater than 1,
        /// so the initial value by itself never leads to a save.
        /// </summary>
        protected int m_ContractKey = 1;
        /// <summary>
        /// True when the dialog was opened to add a new item, false when editing; it chooses
        /// AddLineItem versus UpdateLineItem and decides whether a plain save closes the dialog.
        /// </summary>
        protected bool m_IsAdd = false;

        #endregion Protected Members

        protected override Result RetrieveStateSettings()
        {
            // Base state is restored first, then both fields are read back under the same keys
            // SaveStateSettings wrote; the casts assume those values were stored.
            Result result = base.RetrieveStateSettings();
            //Retrieve any values we saved to the state and restore them
            this.m_ContractKey = (int)this.GetStateValue("_ContractKey");
            this.m_IsAdd = (bool)this.GetStateValue("_IsAdd");            
            return result;
        }

        protected override void SaveStateSettings(bool final)
        {
            // The keys written here must match those read in RetrieveStateSettings and cleared in
            // CleanUpStateSettings.
            base.SaveStateSettings(final);
            //Save any values we want on round trips to the server
            this.SaveStateValue("_ContractKey", this.m_ContractKey);
            this.SaveStateValue("_IsAdd", this.m_IsAdd);            
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            //Any values we want to clean up
            this.ClearStateValue("_ContractKey");
            this.ClearStateValue("_IsAdd");
            this.ClearStateValue("_UOM");            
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
                // Leftover components are removed so the list holds only the fresh line item added
                // below.
                if (this.CompList != null)
                {
                    this.CompList.Clear();
                }
                //Create and add a new instance of the ServiceContractLineItem Comp to the Complist
                //For use by the applet
                this.CompList.Add(this.NewComponent("Welririx.Contract.ServiceContractLineItem", this.Context.CurrentUser), m_LINEITEM);
                
            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of being thrown further, and result still
                // holds whatever the base call returned.
                this.OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Add mode loads nothing, so the dialog starts from the blank component created in
        /// SetDefaultValues.
        /// </summary>
        public Result InitView(int ContractKey)
        {
            Result result = Result.Success;
            this.m_IsAdd = true;
            this.m_ContractKey = ContractKey;         
            string sTitle = "WindowTitleAdd";
            // The resource key doubles as the variable that receives the localized window title.
            result += this.LoadLocalString(ref sTitle, sTitle);
            result = this.OpenModalWindow(this.PagePath + "/ContractLineItem.aspx", 625, 436, sTitle);            
            this.PageValidationMode = PageValidationMode.Delayed;
            return result;
        }

        /// <summary>
        /// Edit mode loads the existing line item by its key into the shared component. The window
        /// opens only when that load finds data; otherwise the no-data result is returned.
        /// </summary>
        public Result InitView(int ContractKey, int LineItemKey)
        {
            Result result = Result.Success;
            this.m_IsAdd = false;
            this.m_ContractKey = ContractKey;       
            IServiceContractLineItem comp = (IServiceContractLineItem)this.CompList.GetByID(m_LINEITEM);
            if (comp != null)
            {
                comp.ContractLineItemKey = LineItemKey;
                result = comp.LoadByKey();
                if (!result.IsNoDataFound)
                {
                    string sTitle = "WindowTitleUpdate";
                    result += this.LoadLocalString(ref sTitle, sTitle);
                    result = this.OpenModalWindow(this.PagePath + "/ContractLineItem.aspx", 625, 436, sTitle);
                }
            }
            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;            
            result = base.InitialLoad();
            // When editing, the button whose ID matches BTNSAVECLOSE, compared case-insensitively,
            // is removed. The plain save closes the dialog in edit mode anyway.
            if (!this.m_IsAdd)
            {
                NavigationBar NavBar = this.FindControl<NavigationBar>("NavigationBar1");
                Button btnSaveClose = null;
                if (NavBar != null)
                {                    
                    foreach (Button btn in NavBar.Items)
                    {
                        // Buttons without an ID are skipped so ToUpper is never called on null.
                        if (btn.ID != null)
                        {
                            if (btn.ID.ToUpper().Equals("BTNSAVECLOSE"))
                            {
                                btnSaveClose = btn;
                                break;
                            }
                        }
                    }
                    // Removal happens after the loop, because removing inside the foreach would
                    // change the collection being enumerated.
                    if (btnSaveClose != null)
                    {
                        NavBar.Items.Remove(btnSaveClose);
                    }
                }
            }            
            return result;
        }

        /// <summary>
        /// After a successful add, the dialog stays open with a confirmation and is marked clean,
        /// so another item can be entered. After a successful update, it closes.
        /// </summary>
        public Result OnSaveLineItem()
        {
            Result result = Result.Success;
            bool saved;
            result += this.SaveLineItem(out saved);
            if (saved)
            {
                if (this.m_IsAdd)
                {
                    string sMessage = this.LoadLocalString("SavedLineItem");
                    result += this.OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.Information);
                    this.IsClean = true;
                }
                else
                {
                    result += this.CloseModalView();
                }
            }
            return result;
        }

        /// <summary>
        /// saved becomes true only when several checks all pass. Page and child-applet validation
        /// must succeed, the component must exist, the contract key must be above 1, and the rate
        /// and subsection rules must hold. Finally the add or update must succeed.
        /// </summary>
        protected Result SaveLineItem(out bool saved)
        {
            Result result = Result.Success;
            bool bValidMinMax = true;
            saved = false;
            if (this.ValidatePageControls())
            {
                result = this.ValidateChildApplets();
                // A success result carrying a non-success severity, such as a warning, also stops
                // the save.
                if (result.IsSuccess && result.Severity == ResultSeverity.Success)
                {
                    IServiceContractLineItem comp = (IServiceContractLineItem)this.CompList.GetByID(m_LINEITEM);
                    if (comp != null && this.m_ContractKey > 1)
                    {

                        //Min Rate may not exceed Max Rate
                        if (comp.MinimumRate > comp.MaximumRate)
                        {
                            // The rate error is attached to the ebMinRate field. The subsection
                            // check below still runs so both problems can be reported, but nothing
                            // is saved.
                            bValidMinMax = false;
                            string sMessage = "";
                            result += this.LoadLocalString(ref sMessage, "MinGreaterThanMax");
                            result += this.SetValidationMessage("ebMinRate", sMessage);
                        }


                        //Sub-section must be specified where a reference is being specified
                        if (comp.Subsection.Trim().Equals("") && !comp.Reference.Trim().Equals(""))
                        {
                            // Example: a subsection of "  " with a reference of "A1" shows the
                            // NeedSubSect message and skips the save; an empty reference passes
                            // whatever the subsection holds.
                            string sErrorMessage = "";
                            this.LoadLocalString(ref sErrorMessage, "NeedSubSect");
                            result += this.OpenMessageBox(sErrorMessage);
                        }
                        else if (bValidMinMax)
                        {
                            if (this.m_IsAdd)
                            {
                                comp.Contract.ContractKey = this.m_ContractKey; //Set the ContractKey
                                result += comp.AddLineItem();
                                // Resetting the key after the add means the component no longer
                                // points at the inserted row, so another save in the same dialog
                                // adds a further row.
                                comp.ContractLineItemKey = 0;
                            }
                            else
                            {
                                result += comp.UpdateLineItem();
                            }
                            if (result.IsSuccess)
                            {
                                saved = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike OnSaveLineItem, this closes the dialog after any successful save, whether adding
        /// or editing.
        /// </summary>
        public Result OnSaveAndCloseLineItem()
        {
            Result result = Result.Success;
            bool saved;
            result += this.SaveLineItem(out saved);
            if (saved)
            {
                result += this.CloseModalView();                
            }
            return result;
        }
    }
}
