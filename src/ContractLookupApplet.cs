/*
 * Lets a user search service contracts, optionally limited to contracts in effect today, and then
 * delete or expire the contract selected in the grid. PerformSearch adds the date filter before
 * handing off to the base search. OnDeleteSC stores the selected key in page state under
 * SV_Deleted and checks three cost tables for rows that refer to it. It then opens a yes/no box,
 * and that box's callback reads the key back from state, either deletes the contract or sets its
 * expiry to today, and reruns the search. InitialLoad resets that state entry to 0 and
 * CleanUpStateSettings removes it.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.ServerControls;
using Welririx.Core.SecurityModel;
using Welririx.Core.SecurityModel.AccessControl;
using Welririx.Core.SecurityModel.ACPermissions;
using Welririx.Core.Task;
using CommonParts;
using Welririx.CRM;
using Welririx.Search;
using Welririx.UI.CommonParts;
using Welririx.UI.Diagnostics;
using Welririx.UI.Grid;
using Welririx.UI.Resource;
using Welririx.UI.Search;
using Welririx.UI.SiteMap;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.WorkManagement;


namespace Welririx.Contract
{
    /// <summary>
    /// Welririx implementation of ContractLookupApplet.
    /// </summary>
    public class ContractLookupApplet : SearchApplet
	{
        /// <summary>
        /// State key that carries the selected contract key from OnDeleteSC, across the message-box
        /// round trip, to onReturnFromDeleteSC or onReturnFromExpireSC.
        /// </summary>
        private const string SV_Deleted = "DeletedKey";



        public override Result InitView()
        {
            return base.InitView(false, base.PagePath + "/ContractLookup.ascx");
        }

        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result result = Result.Success;
            // The control value is cast straight to bool, so the control whose name contains
            // cbEffOnly must return a boolean here.
            bool iscbEffOnlyChecked = (bool)this.GetControlValueContaining("cbEffOnly");
            if (iscbEffOnlyChecked)
            {
                // A null collection is replaced so the two date groups can still be appended; the
                // new collection is what goes to the base search.
                if (wheres == null)
                    wheres = new DBOperativeCollection();

                DBOperativeCollection effDateOperativeColl = new DBOperativeCollection();
                DBOperativeCollection expDateOperativeColl = new DBOperativeCollection();
                effDateOperativeColl.Add(new IDOperativeByCommonID("Contract", "ServiceContract.EffectiveDate", ComparisonOperator.IsNull, "null"));
                effDateOperativeColl.Add(new IDOperativeByCommonID("Contract", "ServiceContract.EffectiveDate", ComparisonOperator.LessThanEqualTo, ServerApplication.GetDateToday()));
                // Each nested group ORs its two conditions, so a contract passes if it has no
                // effective date or one on or before today; a contract that becomes effective
                // tomorrow does not.
                wheres.Add(new IDOpNestCollection(effDateOperativeColl, Concatinator.Or, Concatinator.None));
                expDateOperativeColl.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ExpireDate", ComparisonOperator.IsNull, "null"));
                expDateOperativeColl.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ExpireDate", ComparisonOperator.GreaterThanEqualTo, ServerApplication.GetDateToday()));
                // Same pattern for the end date: no expire date, or one today or later. A contract
                // expiring today still counts as in effect.
                wheres.Add(new IDOpNestCollection(expDateOperativeColl, Concatinator.Or, Concatinator.None));
            }
            result = base.PerformSearch(wheres, substitute);
            return result;
        }

        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(SV_Deleted);

            base.CleanUpStateSettings();
        }


        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            this.SaveStateValue(SV_Deleted, 0);

            result += base.InitialLoad();
            return result;
        }
        
        /// <summary>
        /// Deletes selected ServiceContract.
        /// </summary>
        /// <returns>
        /// Result object.
        /// </returns>
        public Result OnDeleteSC()
		{
            Result result = Result.Success;
            string displayIssue = "OnSCDelete";
            GridState gsObject = GetControlValue(GetDecoratedName("gContracts")) as GridState;
            // When there is no grid state, or the selected key is 1 or less, nothing happens and
            // Success is returned.
            if (gsObject != null && Converter.CastToInt(gsObject.SelectedKey) > 1)
            {
                int selectedKey = Converter.CastToInt(gsObject.SelectedKey);
                
                SaveStateValue(SV_Deleted, selectedKey);
                IContractorCostCollection ccColl = ServerApplication.NewComponent("Welririx.WorkManagement.ContractorCostCollection", this.CurrentUser) as IContractorCostCollection;
                IGroupProjectContractorCostCollection gpccColl = ServerApplication.NewComponent("Welririx.WorkManagement.GroupProjectContractorCostCollection", this.CurrentUser) as IGroupProjectContractorCostCollection;
                IContractorInspectionCostCollection icColl = ServerApplication.NewComponent("Welririx.CRM.ContractorInspectionCostCollection", this.CurrentUser) as Welririx.CRM.IContractorInspectionCostCollection;

                // Stays true only while no dependent cost rows have been found. Once it is false,
                // the later lookups are skipped and the user is offered expiry instead of
                // deletion.
                bool loadChildren = true;

                DBOperativeCollection ops = new DBOperativeCollection();
                string ns = "WorkManagement";
                string fieldName = "ContractorCost.Contract.ContractKey";
                ops.Add(new IDOperativeByCommonID(ns, fieldName, ComparisonOperator.Equals, selectedKey));
                // The checks run in order: contractor costs, then group project contractor costs,
                // then contractor inspection costs. For example, if key 42 has two contractor cost
                // rows, only this first query runs and the expire prompt opens.
                result += ccColl.Load(ops);
                
                if(result.IsSuccess && ccColl.Count > 0)
                    loadChildren = false;

                // The same operative collection is reused for each query, so it must be cleared
                // before the next condition is added.
                ops.Clear();
                if (loadChildren && result.IsSuccess)
                {
                    fieldName = "GroupProjectContractorCost.Contract.ContractKey";
                    ops.Add(new IDOperativeByCommonID(ns, fieldName, ComparisonOperator.Equals, selectedKey));
                    result += gpccColl.Load(ops);
                
                    if(result.IsSuccess && gpccColl.Count > 0)
                        loadChildren = false;

                }

                ops.Clear();
                if (loadChildren && result.IsSuccess)
                {
                    // Inspection costs are queried in the CRM namespace, unlike the two
                    // WorkManagement queries above.
                    ns = "CRM";
                    fieldName = "ContractorInspectionCost.Contract.ContractKey";
                    ops.Add(new IDOperativeByCommonID(ns, fieldName, ComparisonOperator.Equals, selectedKey));
                    result += icColl.Load(ops);
                
                    if(result.IsSuccess && icColl.Count > 0)
                        loadChildren = false;

                }

                // If any load fails, neither branch runs, no prompt opens, and the failed result
                // is returned.
                if (loadChildren && result.IsSuccess)    
                {
                    // displayIssue serves as the resource id and, through ref, receives the text
                    // shown in the box.
                    result += LoadLocalString(ref displayIssue, displayIssue);
                    result += OpenMessageBox(displayIssue, new EventDelegate(this.onReturnFromDeleteSC), CmdShowMessageBox.MessageBoxButton.YesNo);
                }
                else if (result.IsSuccess)
                {
                    displayIssue = "ExpireContractInstead";

                    SaveStateValue(SV_Deleted, Converter.CastToInt(gsObject.SelectedKey));

                    result += LoadLocalString(ref displayIssue, displayIssue);
                    result += OpenMessageBox(displayIssue, new EventDelegate(this.onReturnFromExpireSC), CmdShowMessageBox.MessageBoxButton.YesNo);



                }

            }

			return result;
		}
        public Result onReturnFromDeleteSC(params object[] sResponse)
        {
            Result result = Result.Success;

            IServiceContract sc = (IServiceContract)NewComponent("Welririx.Contract.ServiceContract");
            int key = Converter.CastToInt(this.GetStateValue(SV_Deleted));
            // Only a first response that reads yes after trimming, compared without regard to
            // case, acts on the contract. Any other answer, or an empty array, leaves the contract
            // alone.
            if (sResponse.Length > 0 && sResponse[0].ToString().Trim().ToUpper().Equals("YES"))
            {
                sc.ContractKey = key;
                result += sc.LoadByKey();
                // Deletion is attempted only when the load succeeded and actually found the row.
                if (result.IsSuccess && !result.IsNoDataFound)
                    result += sc.DeleteServiceContract();
                // The search reruns after every confirmed attempt so the grid reflects the change.
                result += base.PerformSearch();
            }
            return result;
        }

        public Result onReturnFromExpireSC(params object[] sResponse)
        {
            Result result = Result.Success;

            IServiceContract sc = (IServiceContract)NewComponent("Welririx.Contract.ServiceContract");
            int key = Converter.CastToInt(this.GetStateValue(SV_Deleted));
            if (sResponse.Length > 0 && sResponse[0].ToString().Trim().ToUpper().Equals("YES"))
            {
                sc.ContractKey = key;
                result += sc.LoadByKey();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    // The date used is today's date; with the effective-only filter on, a contract
                    // expired this way still matches ExpireDate >= today until the date changes.
                    sc.ExpireDate = System.DateTime.Today;
                    result += sc.UpdateServiceContract();
                }
                result += base.PerformSearch();
            }
            return result;
        }
	}
}
