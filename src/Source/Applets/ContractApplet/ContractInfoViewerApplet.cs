/*
 * Backs a web page that shows one service contract and lets the user edit it. The page has a
 * line-item grid, a rates tree and tabs for attachments and comments. InitView loads the contract
 * component registered under m_SVCCT and opens the page. The tab fillers and the Next/Previous
 * handlers rebuild the rates tree: LoadRatesTable sets up the root, then AddChildNodes groups the
 * rates by contractor, section, subsection and reference, and records every node in htNodes by its
 * node ID. Context-menu commands carry '¿'-separated parameters that OnAddRates and OnUpdateRates
 * split apart before calling the rate child applet. Deletes, confirmations and the single-rate
 * refresh pass node IDs and keys between requests through the state values this class saves and
 * clears.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.CRM;
using Welririx.WorkManagement;

namespace Welririx.Contract
{
	/// <summary>
	/// Many of its handlers fetch the contract component from CompList and do nothing when it is
	/// missing, so SetDefaultValues must have registered it before those handlers run.
	/// </summary>
	public class ContractInfoViewerApplet : InfoViewerApplet
	{
        #region Private and protected fields and internal structs
        /// <summary>
        /// Component-list ID under which the contract component is registered and looked up with
        /// CompList.GetByID.
        /// </summary>
        protected const string m_SVCCT = "ServiceContract";
		/// <summary>
		/// Component-list ID of the rate component that OnShowDetail clears, loads and reads to
		/// fill the rate detail fields.
		/// </summary>
		protected const string m_RATE = "ContractRate";
        
        // State variables for tracking of addition/update of nodes
        protected const string SV_DeletedRate = "DeletedRate";
        /// <summary>
        /// State key for the rate key that OnUpdateRates saves for a single-rate update;
        /// OnReturnFromSingleRateUpdate reads it to know which rate node to rebuild.
        /// </summary>
        protected const string SV_CurrentRateKey = "CurrentRateKey";
        
        /// <summary>
        /// Maps each full tree node ID, such as "Sect¿S¿C1", to its TreeNodeWeb so child nodes can
        /// find their parent. AddChildNodes replaces it with a new table on every rebuild, and
        /// Hashtable.Add throws on a duplicate key.
        /// </summary>
        protected Hashtable htNodes;
                          
		/// <summary>
		/// Page opened by InitView, relative to PagePath.
		/// </summary>
		protected override string PageUrl
        {
            get { return PagePath + "/ContractInfoViewer.aspx"; }
        }        
        #endregion

        #region Overriden Methods

		/// <summary>
		/// Adds the ServiceContract and ServiceContractRate components to the component list.  
		/// </summary>
		protected override Result SetDefaultValues()
		{
			// The base defaults are set first; the result is returned unchanged, so a failure to
			// create either component below does not show up in it.
			Result res = base.SetDefaultValues();

			// Add the components.
			if (CompList != null)
			{
				// The component is created by type name and is only registered when creation
				// returns non-null. Handlers that later get a null from GetByID(m_SVCCT) skip
				// their work.
				IServiceContract comp = (IServiceContract)NewComponent("Welririx.Contract.ServiceContract");
				if (comp != null)
				{
					CompList.Add(comp, m_SVCCT);
				}

				// Registered under m_RATE; OnShowDetail looks it up there.
				IServiceContractRate rateComp = (IServiceContractRate)NewComponent("Welririx.Contract.ServiceContractRate");
				if (rateComp != null)
				{
					CompList.Add(rateComp,m_RATE);
				}
			}

			return res;
		}

        protected override void CleanUpStateSettings()
        {
            // After the base cleanup, this clears the three state values that InitialLoad,
            // OnUpdateRates and OnDeleteRates save.
            base.CleanUpStateSettings();

            // uccRateID holds the client ID of the rates user-control container; SwapRule_Rates
            // and OnShowDetail use it as the SwapView target.
            ClearStateValue("uccRateID");
            ClearStateValue(SV_DeletedRate);
            ClearStateValue(SV_CurrentRateKey);
        }

        #endregion

        #region Public Methods

		/// <summary>
		/// Override the InitView method to set the display of each individual tabs.
		/// </summary>
        /// <param name="key">the key of the shared table</param>
		/// <returns>Success if the method complete successfully</returns>
		public override Result InitView(object key)
		{
			// The result of InitInfoViewer replaces this initial Success, and later steps are
			// added to it with +=.
			Result res = Result.Success;

			res = InitInfoViewer(key, m_SVCCT);

			// Init the ServiceContract Component. 
			IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
			if (comp != null)
			{
                // key is unboxed directly to int, so it must be a boxed int; any other type throws
                // InvalidCastException.
                comp.ContractKey = (int)key;
				// The viewer window, 1000 by 686, is opened only when the info-viewer setup and
				// the contract load both succeeded.
				res += comp.LoadByKey();

				// If no errors, open the info viewer page
				if (res.IsSuccess)
				{
					// open up the info viewer
					res += OpenWindow(this.PageUrl, 1000, 686);
				}
			}

			return res;
		}

		protected override Result InitialLoad(string id)
		{
			Result res = Result.Success;

            // The container's client ID is kept in state because later requests swap the rate
            // detail control into it by that ID.
            UserControlContainer uccRates = (UserControlContainer)FindControl("uccRates");
            if (uccRates != null)
            {
                string strRateID = uccRates.ClientID;

                SaveStateValue("uccRateID", strRateID);
            }

            // The value starts as the integer 0. GetStateValue(SV_DeletedRate) as string then
            // gives null, so OnReturnDeleteRateConfirm deletes nothing until OnDeleteRates has
            // stored a real node ID.
            SaveStateValue(SV_DeletedRate, 0);

            // The base load runs only after both state values exist.
            res = base.InitialLoad(id);
   
			return res;
		}

		/// <summary>
		/// After the base class moves to the next record, the rates tab is filled again and the
		/// tree is rebuilt only if every step so far succeeded. This keeps the tree in step with
		/// the contract now shown.
		/// </summary>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result res = Result.Success;
			
			res += base.InfoNextButtonClicked(val, windowClosed);
			// The rates tab page "tpgRates" on tab control "tpContract" is refilled because the
			// tree lives in that user control.
			res += FillTab("tpContract", "tpgRates", PagePath + "/ContractViewer_Rates.ascx");

			if (res.IsSuccess)
			{
				res += LoadRatesTable();
			}

			return res;
		}

		/// <summary>
		/// Mirrors InfoNextButtonClicked for the previous record: base navigation, then refill the
		/// rates tab and rebuild its tree on success.
		/// </summary>
		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result res = Result.Success;
			
			res += base.InfoPreviousButtonClicked(val, windowClosed);
			res += FillTab("tpContract", "tpgRates", PagePath + "/ContractViewer_Rates.ascx");

			if (res.IsSuccess)
			{
				res += LoadRatesTable();
			}

			return res;
		}

		/// <summary>
		/// This method is part of the custom swapping control rules.  
		/// The rules are defined in the ContractInfoViewerApplet.xmld file under &lt;RuleGroup name="SwapRules"&gt;.  
		/// The method will decorate the control extention to create a new control 
		/// and fill the tab with that new user control.  
		/// </summary>
		/// <param name="keys">Array contains rule parameters that passed in by the SwapRule</param>
		/// <returns>Success if the method complete successfully</returns>
		/// <seealso cref="ContractInfoViewerApplet.FillTab"/>
		public Result SwapRule_LineItems(params object[] keys) 
		{
			Result res = Result.Success;

			// Fill the tab with the page
			res = FillTab(VContext.SourceID, (string)keys[0], PagePath+ "/ContractViewer_LineItems.ascx");
			
			return res;
		}

		/// <summary>
		/// This method is part of the custom swapping control rules.  
		/// The rules are defined in the ContractInfoViewerApplet.xmld file under &lt;RuleGroup name="SwapRules"&gt;.  
		/// The method will decorate the control extention to create a new control 
		/// and fill the tab with that new user control.  
		/// </summary>
		/// <param name="keys">Array contains rule parameters that passed in by the SwapRule</param>
		/// <returns>Success if the method complete successfully</returns>
		/// <seealso cref="ContractInfoViewerApplet.FillTab"/>
		public Result SwapRule_Rates(params object[] keys) 
		{
			Result res = Result.Success;

			// Fill the tab with the page
			res = FillTab(VContext.SourceID, (string)keys[0], PagePath+ "/ContractViewer_Rates.ascx");

            if (res.IsSuccess)
            {

                // The container ID saved in InitialLoad is required here; a missing state value
                // makes ToString throw. The SwapView result replaces the FillTab result, and the
                // tree rebuild is then added to it.
                string id = GetStateValue("uccRateID").ToString();
                res = this.SwapView(id, PagePath + "/RatesDetails.ascx");
            
                // Repopulate the tree
                res += LoadRatesTable();
            }
			
			return res;
		}

		/// <summary>
		/// This method is part of the custom swapping control rules.  
		/// The rules are defined in the ContractInfoViewerApplet.xmld file under &lt;RuleGroup name="SwapRules"&gt;.  
		/// The method will decorate the control extention to create a new control 
		/// and fill the tab with that new user control.  
		/// </summary>
		/// <param name="keys">Array contains rule parameters that passed in by the SwapRule</param>
		/// <returns>Success if the method complete successfully</returns>
		/// <seealso cref="ContractInfoViewerApplet.FillTab"/>
		public Result SwapRule_Attachments(params object[] keys) 
		{
			Result res = Result.Success;

			// Fill the tab with the page
			res = FillTab(VContext.SourceID, (string)keys[0], PagePath+ "/ContractViewer_Attachment.ascx");
			
			return res;
		}

		/// <summary>
		/// This method is part of the custom swapping control rules.  
		/// The rules are defined in the ContractInfoViewerApplet.xmld file under &lt;RuleGroup name="SwapRules"&gt;.  
		/// The method will decorate the control extention to create a new control 
		/// and fill the tab with that new user control.  
		/// </summary>
		/// <param name="keys">Array contains rule parameters that passed in by the SwapRule</param>
		/// <returns>Success if the method complete successfully</returns>
		/// <seealso cref="ContractInfoViewerApplet.FillTab"/>
		public Result SwapRule_Comments(params object[] keys) 
		{
			Result res = Result.Success;

			// Fill the tab with the page
			res = FillTab(VContext.SourceID, (string)keys[0], PagePath+ "/ContractViewer_Comments.ascx");
			
			return res;
		}

		/// <summary>
		/// Method called when the saving button is clicked on the screen.  
		/// Saves the changes on the ServiceContract. 
		/// </summary>
		/// <returns>Success if the method complete successfully</returns>
		public Result OnUpdateContract() 
		{
			// err will be Success if no errors
			Result res = Result.Success;

			// Validate the data on the page.
			if (this.ValidatePageControls()) 
			{
				// Update the ServiceContract Table
				IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
				// Nothing is saved when page validation fails, and the method still returns
				// Success in that case.
				if (comp != null) 
				{
					res = comp.UpdateServiceContract();

					// close the window.  the opener will do the refresh.
					if (res.IsSuccess) 
					{
						// The success command is queued only after UpdateServiceContract succeeds;
						// its result replaces the update result.
						res = this.Page.AddCommand(new CmdUpdateRecordSuccess());
					}

				}
			}

			return res;
		}

        /// <summary>
        /// Method called when the Duplicate button is clicked in the ContractInfoViewer
        /// </summary>
        /// <returns>Success if the method complete successfully</returns>
        public Result OnDuplicateContract()
        {
            // err will be Success if no errors
            Result res = Result.Success;


            // get the ServiceContract component to be duplicated
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {
                
                // Get the key of our current ServiceContract
                int iKey = comp.ContractKey;

                // The duplicate child applet gets the current contract key and no return delegate,
                // so nothing on this page is refreshed when it finishes.
                res += this.CallChildApplet("Welririx.Contract.DuplicateContractApplet", null, iKey);

            }

            return res;
        }

        /// <summary>
        /// Method called when the Add Line Items button is clicked in the ContractInfoViewer
        /// </summary>
        /// <returns>Success if the method complete successfully</returns>
        public Result OnAddLineItems()
        {
            // err will be Success if no errors
            Result res = Result.Success;


            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {

                // Get the key of our current ServiceContract
                int iKey = comp.ContractKey;

                // OnLoadLineItems is passed as the return delegate, so the contract and its grids
                // are reloaded after the line-item applet.
                res += this.CallChildApplet("Welririx.Contract.CreateLineItemApplet", new Welririx.UI.Web.Events.EventDelegate(OnLoadLineItems), iKey);
            }

            return res;
        }

        /// <summary>
        /// Method called when the Update Line Items button is clicked on the ContractInfoViewer screen or on the LineItemDetail screen.  
        /// </summary>
        /// <returns>Success if the method complete successfully</returns>
        public Result OnUpdateLineItems(int LineItemKey)
        {
            // err will be Success if no errors
            Result res = Result.Success;


            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {

                // Get the key of our current ServiceContract
                int iKey = comp.ContractKey;

                // Same child applet and delegate as OnAddLineItems; the extra LineItemKey argument
                // is the only difference between an add and an update call.
                res += this.CallChildApplet("Welririx.Contract.CreateLineItemApplet", new Welririx.UI.Web.Events.EventDelegate(OnLoadLineItems), iKey, LineItemKey);
            }

            return res;
        }

        /// <summary>
        /// keys is ignored; OnDeleteLineItems calls this with a dummy 0. It reloads the contract by
        /// its current key and then refreshes the grid states from it.
        /// </summary>
        public Result OnLoadLineItems(params object[] keys)
        {
            Result res = Result.Success;

            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {

                res = comp.LoadByKey();
                this.UpdateGridStates();
            }
         
            return res;
        }

        #endregion

        #region Methods to support XMLD rules

        /// <summary>
        /// Sets up the root of the "trRates" tree, then fills it through AddChildNodes. The
        /// AddChildNodes result replaces res, so a missing tree control or contract leaves Success.
        /// </summary>
        private Result LoadRatesTable()
        {
            Result res = Result.Success;
            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {
                Tree trRates = FindControl("trRates") as Tree;
                if (trRates != null)
                {
                    // "Root" is the ID that menu parameters such as "Root¿MultipleRates" start
                    // with. OnAddRates and OnUpdateRates match no case on it, so they pass empty
                    // contractor, section, subsection and reference values and a rate key of 0.
                    trRates.RootNode.ID = "Root";

                    trRates.RootNode.DisplayText = comp.ContractID;
                    
                    // The root context menu is added only for users holding the right checked by
                    // HasRight(10678); the same check gates every node's menu in
                    // CreateChildTreeNodeWeb.
                    if (HasRight(10678))
                    {
                        string AddRatesStr = "AddRates";
                        // The local variable starts as the resource key and LoadLocalString fills
                        // it with the text shown in the menu.
                        LoadLocalString(ref AddRatesStr, AddRatesStr);
                        // Add the Add Rates context menu
                        MenuCommand mnuCmdAdd = new MenuCommand(AddRatesStr, "OnAddRates");
                        mnuCmdAdd.ServerRuleParameter = "Root";
                        trRates.RootNode.ContextMenu.Add(mnuCmdAdd);

                        string UpdRatesStr = "UpdRates";
                        LoadLocalString(ref UpdRatesStr, UpdRatesStr);
                        MenuCommand mnuCmdMulti = new MenuCommand(UpdRatesStr, "OnUpdateRates");
                        // The "¿MultipleRates" suffix makes OnUpdateRates take the multi-rate path
                        // and pass the grouping IDs, which are all empty for the root.
                        mnuCmdMulti.ServerRuleParameter = "Root¿MultipleRates";
                        trRates.RootNode.ContextMenu.Add(mnuCmdMulti);


                    }

                    res = AddChildNodes();
                
                }
            }


            return res;
        }

        /// <summary>
        /// Builds the tree below the root in five levels: contractor, section, subsection,
        /// reference and rate. A contract with rates C1/S/Sub1/R produces nodes "Cont¿C1",
        /// "Sect¿S¿C1", "Sub¿Sub1¿S¿C1", "Ref¿R¿Sub1¿S¿C1" and "Rates¿&lt;key&gt;", each attached
        /// under the one before.
        /// </summary>
        private Result AddChildNodes()
        {
            Result res = Result.Success;

            // These lists remember which grouping nodes already exist, so a node is created once
            // even when many rates share it. They matter because htNodes.Add would throw on a
            // repeated node ID.
            ArrayList ContrLst = new ArrayList();
            ArrayList SectLst = new ArrayList();
            ArrayList SubLst = new ArrayList();
            ArrayList RefLst = new ArrayList();

            // A new table is created on every rebuild, so node IDs from an earlier build can never
            // collide with this one.
            htNodes = new Hashtable();            

            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {
                // The first load, filtered only by contract, is used just to collect the distinct
                // contractor IDs.
                IServiceContractRateCollection cltRate = (IServiceContractRateCollection)NewComponent("Welririx.Contract.ServiceContractRateCollection");
                if (cltRate != null)
                {
                    cltRate.Contract = comp.ContractKey;
                    res = cltRate.Load();
                    // A failed load or an empty collection leaves the tree with only its root, and
                    // the load result is returned.
                    if (res.IsSuccess && cltRate.Count > 0)
                    {
                        // Get the list of Contractors
                        string contrID;
                        foreach (IServiceContractRate ratec in cltRate)
                        {
                            // Only rates whose contractor contact has an IdentityKey greater than
                            // 1 contribute a contractor node; rates failing this test never appear
                            // in the tree.
                            if (ratec.ContractorContact.IdentityKey > 1)
                            {
                                contrID = ratec.ContractorContact.ContractorId;
                                if (!ContrLst.Contains(contrID))
                                    ContrLst.Add(contrID);
                            }
                        }

                        string strSect;
                        foreach (string contrid in ContrLst)
                        {
                            // Contractor nodes use the contractor ID both as key and as display
                            // text and are attached straight to the root.
                            AddChildNodesToTree(contrid, contrid, null, "Cont", null, null);

                            // The same collection is reused: it is cleared and reloaded with the
                            // contractor contact as an extra filter, so the passes below see only
                            // this contractor's rates on this contract.
                            cltRate.Clear();

                            IContactIdentity cnt = (IContactIdentity)NewComponent("Welririx.Resources.ContactIdentity");
                            cnt.ContractorId = contrid;
                            // The contractor ID is turned back into a contact identity key,
                            // because the collection filters by identity key and not by contractor
                            // ID.
                            cnt.LoadByContractorId();
                            cltRate.ContractorContact = cnt.IdentityKey;

                            cltRate.Contract = comp.ContractKey;
                            res = cltRate.Load();
                            if (res.IsSuccess)
                            {
                                foreach (IServiceContractRate ratec in cltRate)
                                {
                                    // The first pass over the rates creates every section node
                                    // before any subsection, reference or rate node is added.
                                    // AddChildNodesToTree drops a node whose parent ID is not yet
                                    // in htNodes, so this order is needed.
                                    strSect = ratec.ContractLineItem.Section;

                                    // The section key "S¿C1" adds the contractor ID, so the same
                                    // section name under two contractors gives two separate nodes.
                                    if (!SectLst.Contains(strSect + "¿" + contrid))
                                    {
                                        SectLst.Add(strSect + "¿" + contrid);
                                        AddChildNodesToTree(strSect + "¿" + contrid, strSect, "Cont¿" + contrid, "Sect", ratec.ContractorContact.ContractorId, null);
                                    }
                                }

                                string strSub;
                                string strRef;
                                // The second pass places each rate. It goes under a reference when
                                // one is set, otherwise under its subsection, otherwise under its
                                // section, and creates any missing subsection or reference node on
                                // the way.
                                foreach (IServiceContractRate ratec in cltRate)
                                {
                                    strSub = ratec.ContractLineItem.Subsection;
                                    strSect = ratec.ContractLineItem.Section;
                                    strRef = ratec.ContractLineItem.Reference;

                                    // Blank or whitespace-only subsection and reference values
                                    // count as absent, so a rate with both blank lands directly
                                    // under its section.
                                    if (strSub.Trim().Length > 0)
                                    {
                                        // A subsection is new for this contractor and section, so
                                        // it is created under "Sect¿S¿C1". A reference under it
                                        // cannot exist yet, which is why the reference node below
                                        // is added without checking RefLst.
                                        if (!SubLst.Contains(ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid))
                                        {
                                            AddChildNodesToTree(ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid,
                                                strSub, "Sect¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Sub", ratec.ContractorContact.ContractorId, strSect);

                                            SubLst.Add(ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid);

                                            if (strRef.Trim().Length > 0)
                                            {
                                                AddChildNodesToTree(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid,
                                                    strRef, "Sub¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Ref", ratec.ContractorContact.ContractorId, strSect);

                                                // A rate node is keyed by its RateKey, with display
                                                // text built from the rate and the unit code. For
                                                // example, rate 12.5 with code "EA" shows "12.5 /
                                                // EA".
                                                string strKey = ratec.RateKey.ToString();
                                                string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                                AddChildNodesToTree(strKey,
                                                    strDesc, "Ref¿" + ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                                RefLst.Add(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid);

                                            }
                                            else
                                            {
                                                string strKey = ratec.RateKey.ToString();
                                                string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                                AddChildNodesToTree(strKey,
                                                        strDesc, "Sub¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                            }
                                        }
                                        else
                                        {
                                            // The subsection already exists, so only the reference
                                            // node may still be missing; RefLst decides whether it
                                            // must be created before the rate is attached.
                                            if (strRef.Trim().Length > 0)
                                            {
                                                if (!RefLst.Contains(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid))
                                                {
                                                    AddChildNodesToTree(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid,
                                                        strRef, "Sub¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Ref", ratec.ContractorContact.ContractorId, strSect);
                                                    string strKey = ratec.RateKey.ToString();
                                                    string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                                    AddChildNodesToTree(strKey,
                                                        strDesc, "Ref¿" + ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);


                                                    RefLst.Add(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid);
                                                }
                                                else
                                                {
                                                    // The reference already exists, so only the rate
                                                    // node is attached under "Ref¿R¿Sub1¿S¿C1".
                                                    string strKey = ratec.RateKey.ToString();
                                                    string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                                    AddChildNodesToTree(strKey,
                                                        strDesc, "Ref¿" + ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                                }
                                            }
                                            else
                                            {
                                                // No reference, so the rate hangs directly under its
                                                // existing subsection node.
                                                string strKey = ratec.RateKey.ToString();
                                                string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                                AddChildNodesToTree(strKey,
                                                        strDesc, "Sub¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                            }
                                        }
                                    }
                                    else if (strRef.Trim().Length > 0)
                                    {
                                        // With no subsection, the reference node key keeps an
                                        // empty slot, for example "R¿¿S¿C1", and its parent is the
                                        // section node.
                                        if (!RefLst.Contains(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid))
                                        {
                                            AddChildNodesToTree(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid,
                                                strRef, "Sect¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Ref", ratec.ContractorContact.ContractorId, strSect);
                                            string strKey = ratec.RateKey.ToString();
                                            string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                            AddChildNodesToTree(strKey,
                                                strDesc, "Ref¿" + ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                            RefLst.Add(ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid);
                                        }
                                        else
                                        {
                                            string strKey = ratec.RateKey.ToString();
                                            string strDesc = ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code;

                                            AddChildNodesToTree(strKey,
                                                strDesc, "Ref¿" + ratec.ContractLineItem.Reference + "¿" + ratec.ContractLineItem.Subsection + "¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);

                                        }
                                    }
                                    else
                                    {
                                        // With neither subsection nor reference, the rate node is
                                        // attached directly to its section node "Sect¿S¿C1".
                                        AddChildNodesToTree(ratec.RateKey.ToString(), ratec.Rate.ToString() + " / " + ratec.UnitOfMeasure.Code,
                                            "Sect¿" + ratec.ContractLineItem.Section + "¿" + contrid, "Rates", null, null);
                                    }

                                }
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Creates a node and attaches it. "Cont" nodes go under the root; every other type goes
        /// under the node stored in htNodes as ParentNodeID. If that parent is absent, the node is
        /// created and recorded in htNodes but never shown.
        /// </summary>
        private Result AddChildNodesToTree(string NodeID, string DisplayName, string ParentNodeID, string NodeType, string ContrID, string SectID)
        {
            Result res = Result.Success;
            

            // The tree is looked up on each call. When it is not found, no node is created and
            // htNodes is left untouched.
            Tree trRates = FindControl("trRates") as Tree;
            if (trRates != null)
            {
                TreeNodeWeb web = null;
                res += CreateChildTreeNodeWeb(NodeID, DisplayName, NodeType, ContrID, out web);

                if (string.Equals(NodeType, "Cont"))
                {
                    trRates.RootNode.Children.Add(web);
                }
                else
                {
                    // ParentNodeID must be the parent's full ID including its type prefix, such as
                    // "Sect¿S¿C1", because CreateChildTreeNodeWeb stores nodes under NodeType +
                    // "¿" + NodeID.
                    if (htNodes.Contains(ParentNodeID))
                    {
                        TreeNodeWeb tnw = htNodes[ParentNodeID] as TreeNodeWeb;
                        tnw.Children.Add(web);
                    }
                }


            }
            return res;

        }
        

        /// <summary>
        /// Builds one node with ID NodeType + "¿" + NodeID and a two-item context menu. Each menu
        /// item carries a ServerRuleParameter that OnAddRates and OnUpdateRates split on '¿'.
        /// SectID is accepted but not used here.
        /// </summary>
        private Result CreateChildTreeNodeWeb(string NodeID, string DisplayName, string NodeType, string ContrID, out TreeNodeWeb web)
        {
            Result res = Result.Success;

            // Create the node and its two menu commands
            // Set up its properties
            web = new TreeNodeWeb((NodeType + "¿" + NodeID), DisplayName);

            // The node is recorded only while htNodes exists. AddChildNodes creates htNodes before
            // adding any node, so its parent lookups can succeed.
            if (htNodes != null)
            {
                // Insert the new entry into the hashtable
                htNodes.Add(web.NodeId, web);
            }

            // All four localized captions are loaded for every node, including those that do not
            // use all of them.
            string AddRatesStr = "AddRates";            
            LoadLocalString(ref AddRatesStr, AddRatesStr);
            string UpdRatesStr = "UpdRates";            
            LoadLocalString(ref UpdRatesStr, UpdRatesStr);
            string DelRatesStr = "DelRates";
            LoadLocalString(ref DelRatesStr, DelRatesStr);
            string UpdateRatesStr = "UpdateRates";
            LoadLocalString(ref UpdateRatesStr, UpdateRatesStr);


            MenuCommand mnuCmdAdd = null;
            MenuCommand mnuCmdUpdate = null;
            // Rate nodes get Update and Delete entries; every grouping node gets Add and
            // multi-rate Update entries.
            if (NodeType == "Rates")
            {
                mnuCmdAdd = new MenuCommand(UpdRatesStr, "OnUpdateRates");
                mnuCmdUpdate = new MenuCommand(DelRatesStr, "OnDeleteRates");
            }
            else
            {
                mnuCmdAdd = new MenuCommand(AddRatesStr, "OnAddRates");
                mnuCmdUpdate = new MenuCommand(UpdRatesStr, "OnUpdateRates");
            }


            switch (NodeType)
            {
                case "Cont":

                    if (HasRight(10678))
                    {
                        // The parameter for a contractor node is "Cont¿C1"; OnAddRates reads the
                        // contractor from index 1.
                        mnuCmdAdd.ServerRuleParameter = "Cont¿" + NodeID;
                        web.ContextMenu.Add(mnuCmdAdd);

                        // The update entry reuses the add parameter plus "¿MultipleRates", so
                        // OnUpdateRates parses the same positions and only adds the multi flag.
                        mnuCmdUpdate.ServerRuleParameter = mnuCmdAdd.ServerRuleParameter + "¿MultipleRates";
                        web.ContextMenu.Add(mnuCmdUpdate);
                    }

                    web.IsInitiallyExpanded = false;
                    web.IconUrl = "folder";
                    web.IsSortedByText = true;

                    break;


                case "Sect":

                    if (HasRight(10678))
                    {
                        // NodeID already ends with the contractor, so "Sect¿" + "S¿C1" + "¿C1"
                        // gives "Sect¿S¿C1¿C1". Splitting it puts the section at index 1 and the
                        // contractor at index 2, the positions OnAddRates reads; the trailing
                        // duplicate is ignored.
                        mnuCmdAdd.ServerRuleParameter = "Sect¿" + NodeID + "¿" + ContrID;
                        web.ContextMenu.Add(mnuCmdAdd);

                        mnuCmdUpdate.ServerRuleParameter = mnuCmdAdd.ServerRuleParameter + "¿MultipleRates";
                        web.ContextMenu.Add(mnuCmdUpdate);
                    }

                    web.IsInitiallyExpanded = false;
                    web.IconUrl = "page";
                    web.IsSortedByText = true;
                    break;

                case "Sub":
                    {
                        if (HasRight(10678))
                        {
                            // For example, "Sub¿Sub1¿S¿C1¿C1" splits so that subsection, section
                            // and contractor are at indexes 1, 2 and 3.
                            mnuCmdAdd.ServerRuleParameter = "Sub¿" + NodeID + "¿" + ContrID;
                            web.ContextMenu.Add(mnuCmdAdd);

                            mnuCmdUpdate.ServerRuleParameter = mnuCmdAdd.ServerRuleParameter + "¿MultipleRates";
                            web.ContextMenu.Add(mnuCmdUpdate);
                        }

                        web.IsInitiallyExpanded = false;
                        web.IconUrl = "page";
                        web.IsSortedByText = true;
                        break;
                    }
                case "Ref":
                    {
                        if (HasRight(10678))
                        {
                            // For example, "Ref¿R¿Sub1¿S¿C1¿C1" gives reference, subsection,
                            // section and contractor at indexes 1 to 4.
                            mnuCmdAdd.ServerRuleParameter = "Ref¿" + NodeID + "¿" + ContrID;
                            web.ContextMenu.Add(mnuCmdAdd);

                            mnuCmdUpdate.ServerRuleParameter = mnuCmdAdd.ServerRuleParameter + "¿MultipleRates";
                            web.ContextMenu.Add(mnuCmdUpdate);
                        }

                        web.IsInitiallyExpanded = false;
                        web.IconUrl = "page";
                        web.IsSortedByText = true;
                        break;
                    }
                case "Rates":
                    {
                        if (HasRight(10678))
                        {

                            // A rate's update entry carries "Rates¿57" with no multi suffix, so
                            // OnUpdateRates runs the single-rate path with key 57.
                            mnuCmdAdd.ServerRuleParameter = "Rates¿" + NodeID;
                            web.ContextMenu.Add(mnuCmdAdd);
                            // The delete entry gets no parameter; OnDeleteRates takes the rate
                            // from the tree's current action node instead.
                            web.ContextMenu.Add(mnuCmdUpdate);
                        }

                        // Rate nodes are leaves, so they are marked as never having children and
                        // get no icon.
                        web.MightHaveChildren = false;
                        web.IconUrl = "none";
                        web.IsSortedByText = true;
                        break;
                    }


            }

            return res;


        }

        /// <summary>
        /// Opens the rate-creation child applet preset with the clicked node's grouping. The node
        /// parameter is split on '¿' and the IDs are read by position according to the node type in
        /// element 0.
        /// </summary>
        public Result OnAddRates(object NodeName)
        {
            Result res = Result.Success;
            
            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {
                string strContrID = "";
                string strSectID = "";
                string strSubID = "";
                string strRefID = "";
                int rateKey = 0;

                string[] arrComponent = NodeName.ToString().Split('¿');

                // Split always returns at least one element, so this test never fails. For the
                // "Cont", "Sect", "Sub", "Ref" and "Rates" cases, the parameter must hold enough
                // parts for the indexes read, or the array access throws.
                if (arrComponent.Length > 0)
                {
                    switch (arrComponent[0])
                    {
                        case "Cont":

                            strContrID = arrComponent[1];
                            break;

                        case "Sect":

                            strSectID = arrComponent[1];
                            strContrID = arrComponent[2];
                            break;

                        case "Sub":
                            strSubID = arrComponent[1];
                            strSectID = arrComponent[2];
                            strContrID = arrComponent[3];
                            break;

                        case "Ref":
                            strRefID = arrComponent[1];
                            strSubID = arrComponent[2];
                            strSectID = arrComponent[3];
                            strContrID = arrComponent[4];
                            break;

                        // The rate key is converted with Converter.CastToInt; for any other
                        // unrecognised prefix, such as "Root", the key stays 0 and the IDs stay
                        // empty.
                        case "Rates":
                            rateKey = Converter.CastToInt(arrComponent[1]);
                            break;
                    }
                }

                // OnLoadRatesPage is the return delegate, so the whole rates tab and tree are
                // rebuilt after adding.
                res += CallChildApplet("Welririx.Contract.CreateContractRatesApplet", new Welririx.UI.Web.Events.EventDelegate(OnLoadRatesPage), comp.ContractKey, strContrID, strSectID, strSubID, strRefID, rateKey);

            }

            return res;
        }

        /// <summary>
        /// Parses the node parameter the same way as OnAddRates, then chooses the multi-rate or the
        /// single-rate form of the child applet call.
        /// </summary>
        public Result OnUpdateRates(object NodeName)
        {
            Result res = Result.Success;

            // get the ServiceContract component
            IServiceContract comp = (IServiceContract)CompList.GetByID(m_SVCCT);
            if (comp != null)
            {
                string strContrID = "";
                string strSectID = "";
                string strSubID = "";
                string strRefID = "";
                int rateKey = 0;
                bool IsMulti = false;

                

                string[] arrComponent = NodeName.ToString().Split('¿');

                // The multi flag is set when there are at least two parts and the last one,
                // upper-cased, equals "MULTIPLERATES". "Sect¿S¿C1¿C1¿MultipleRates" qualifies;
                // "Rates¿57" does not.
                if (arrComponent.Length > 1 && String.Equals(arrComponent[arrComponent.Length - 1].ToUpper(),"MULTIPLERATES"))
                {
                    IsMulti = true;
                }
                
                if (arrComponent.Length > 0)
                {
                    switch (arrComponent[0])
                    {
                        case "Cont":

                            strContrID = arrComponent[1];
                            break;

                        case "Sect":

                            strSectID = arrComponent[1];
                            strContrID = arrComponent[2];
                            break;

                        case "Sub":
                            strSubID = arrComponent[1];
                            strSectID = arrComponent[2];
                            strContrID = arrComponent[3];
                            break;

                        case "Ref":
                            strRefID = arrComponent[1];
                            strSubID = arrComponent[2];
                            strSectID = arrComponent[3];
                            strContrID = arrComponent[4];
                            break;

                        case "Rates":
                            rateKey = Converter.CastToInt(arrComponent[1]);
                            break;
                    }
                }

                // A multi-rate update may change many nodes, so the full tree is rebuilt through
                // OnLoadRatesPage.
                if (IsMulti)
                {
                    res += CallChildApplet("Welririx.Contract.CreateContractRatesApplet", new Welririx.UI.Web.Events.EventDelegate(OnLoadRatesPage), comp.ContractKey, strContrID, strSectID, strSubID, strRefID);
                }
                else
                {
                    // A single-rate update passes only the contract key and the rate key. Its
                    // delegate replaces just that one node, reading the key saved into state on
                    // the next line.
                    res += CallChildApplet("Welririx.Contract.CreateContractRatesApplet", new Welririx.UI.Web.Events.EventDelegate(OnReturnFromSingleRateUpdate), comp.ContractKey, rateKey);
                    // save statevalue for single rate update
                    SaveStateValue(SV_CurrentRateKey, rateKey);
                }
            }

            return res;
        }

        /// <summary>
        /// Rebuilds the tree node of the rate saved in SV_CurrentRateKey and tells the client to
        /// replace it in place, without rebuilding the whole tree. It then refreshes the detail
        /// pane.
        /// </summary>
        public Result OnReturnFromSingleRateUpdate(params object[] keys)
        {
            Result res = Result.Success;

            // The key comes from state because the delegate's own parameters are not used.
            int intRateKey = Converter.CastToInt(GetStateValue(SV_CurrentRateKey));
            IServiceContractRate rate = base.NewComponent<IServiceContractRate>();
            rate.RateKey = intRateKey;
            res += rate.LoadByKey();
            
            // The node ID and text are built exactly as in AddChildNodes, so the replacement
            // matches the existing "Rates¿<key>" node.
            string strNodeID = rate.RateKey.ToString();
            string strDisplayName = rate.Rate.ToString() + " / " + rate.UnitOfMeasure.Code;
            string strNodeType = "Rates";
            TreeNodeWeb node = null;

            string strRefreshNode = strNodeType + "¿" + strNodeID;

            // CreateChildTreeNodeWeb also rebuilds the node's context menu, so the replacement
            // keeps the same Update and Delete entries.
            res += CreateChildTreeNodeWeb(strNodeID, strDisplayName, strNodeType, null, out node);

           
            // The client command needs the tree's decorated name and the full node ID
            // "Rates¿<key>" to find the node to replace.
            string strDecoratedName = GetDecoratedName("trRates");
            Page.AddCommand(new CmdTreeReplaceNode(strDecoratedName, strRefreshNode, node));
            
            
            
            // The detail pane is refreshed from the tree's current action node; this is the same
            // rate only if that node is still selected.
            res += this.OnShowDetail();

            return res;
        }

       

        /// <summary>
        /// Used as the return delegate after adding or multi-updating rates and after a confirmed
        /// delete. The keys are ignored, and the tree is rebuilt only if refilling the tab
        /// succeeded.
        /// </summary>
        public Result OnLoadRatesPage(params object[] keys)
        {
            Result res = Result.Success;

            res = FillTab("tpContract", "tpgRates", PagePath + "/ContractViewer_Rates.ascx");

            if (res.IsSuccess)
            {
                res += LoadRatesTable();
            }

            return res;
        }

        /// <summary>
        /// Shows the detail control for the tree's current action node. When that node is a rate,
        /// the rate component is loaded first and its approved minimum quantity and cost are pushed
        /// into the "ebQtyFrom" and "ebTotalFrom" fields.
        /// </summary>
        public Result OnShowDetail()
        {
            Result res = Result.Success;
            
            // This reads the container ID saved in InitialLoad; a missing value makes ToString
            // throw before any check runs.
            string id = GetStateValue("uccRateID").ToString();

            TreeSelectionState tss = this.GetControlValueContaining("trRates") as TreeSelectionState;
            if (tss != null)
            {
                string NodeSelected = tss.ActionNodeId;
                if (NodeSelected != null && NodeSelected.Length > 0)
                {
                    string[] arrComponent = NodeSelected.Split('¿');

                    if (arrComponent.Length > 0)
                    {
                        IServiceContractRate rate = (IServiceContractRate)CompList.GetByID(m_RATE);
                        if (rate != null)
                        {
                            // The rate component is cleared even for non-rate nodes, so selecting
                            // a grouping node shows the detail control filled from a cleared
                            // component.
                            rate.Clear();
                            if (arrComponent[0] == "Rates")
                            {

                                rate.RateKey = Converter.CastToInt(arrComponent[1]);

                                res = rate.LoadByKey();
                            }

                            // The SwapView and field-value results are added after the load
                            // result, which itself replaced the initial Success.
                            res += this.SwapView(id, PagePath + "/RatesDetails.ascx");
                            res += Page.AddCommand(new CmdSetControlValue("ebQtyFrom", rate.ApprovedMinimumQuantity.ToString()));
                            res += Page.AddCommand(new CmdSetControlValue("ebTotalFrom", rate.ApprovedMinimumCost.ToString()));
                        }
                    }
                }
            }

            return res;
        }

        public Result OnDeleteLineItems()
        {
            Result res = Result.Success;
            // The line-item grid's state is read under its decorated name; only the first deleted
            // key in it is considered.
            GridState gs = this.GetControlValue(GetDecoratedName("gdLineItems")) as GridState;

            bool canDelete = false;

            IServiceContractLineItem lineItem = ServerApplication.NewComponent("Welririx.Contract.ServiceContractLineItem", CurrentUser) as IServiceContractLineItem;
            IServiceContractRateCollection ratec = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRateCollection", CurrentUser) as IServiceContractRateCollection;

            // Deletion is possible only when grid state exists and the first deleted key is
            // greater than 1; otherwise canDelete stays false and the cannot-delete message is
            // shown.
            if (gs != null && Converter.CastToInt(gs.DeletedKeys[0]) > 1)
            {
                int lineItemKey = Converter.CastToInt(gs.DeletedKeys[0]);

                lineItem.ContractLineItemKey = lineItemKey;
                lineItem.LoadByKey();

                if (lineItem != null)
                {

                    // The rate collection is loaded without filters set here, and any rate
                    // pointing at this line item blocks the delete.
                    ratec.Load();
                    canDelete = true;

                    foreach (IServiceContractRate rateComp in ratec)
                    {
                        if (rateComp.ContractLineItem.ContractLineItemKey.Equals(lineItemKey))
                        {
                            canDelete = false;
                            break;
                        }
                    }
                }
            }

            // The delete runs inside the "DeleteLI" transaction. Whether it is deleted, blocked or
            // rolled back, OnLoadLineItems(0) then reloads the contract and grids, and that result
            // is not added to res.
            if (canDelete)
            {
                lineItem.BeginTransaction("DeleteLI");
                res += lineItem.Delete();

                // A delete that succeeds but reports no data found is rolled back as well as a
                // failed one.
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    lineItem.CommitTransaction("DeleteLI");
                }
                else
                {
                    lineItem.RollBackTransaction("DeleteLI");
                }
            }
            else
            {
                // The message text is loaded from the "CanNotDeleteLineItem" resource before the
                // message box opens.
                string tmpstr = "";
                res += LoadLocalString(ref tmpstr, "CanNotDeleteLineItem");
                res += OpenMessageBox(tmpstr);
            }

            // Refresh the Grids for the updated values.
            OnLoadLineItems(0);

            return res;
        }

        /// <summary>
        /// Checks whether the rate at the tree's current action node is used by any contractor
        /// cost, group project contractor cost or inspection cost. If none uses it, the node ID is
        /// stored and a Yes/No confirmation opens; the actual delete happens in
        /// OnReturnDeleteRateConfirm.
        /// </summary>
        public Result OnDeleteRates()
        {
            Result res = Result.Success;
            int rateKey = 0;
            bool canDelete = false;

            // The three cost collections are created up front, but each one is loaded only when
            // every check before it found no use of the rate.
            IContractorCostCollection cstCol = ServerApplication.NewComponent("Welririx.WorkManagement.ContractorCostCollection", this.CurrentUser) as IContractorCostCollection;
            IGroupProjectContractorCostCollection gpCstCol = ServerApplication.NewComponent("Welririx.WorkManagement.GroupProjectContractorCostCollection", this.CurrentUser)
                as IGroupProjectContractorCostCollection;
            IContractorInspectionCostCollection insCstCol = ServerApplication.NewComponent("Welririx.CRM.ContractorInspectionCostCollection", this.CurrentUser) as IContractorInspectionCostCollection;

            IServiceContractRate rate = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRate", this.CurrentUser) as IServiceContractRate;

            // The rate comes from the tree's action node, such as "Rates¿57", and not from a menu
            // parameter.
            TreeSelectionState tss = this.GetControlValueContaining("trRates") as TreeSelectionState;
            if (tss != null)
            {
                string NodeSelected = tss.ActionNodeId;
                if (NodeSelected != null && NodeSelected.Length > 0)
                {
                    string[] arrComponent = NodeSelected.Split('¿');

                    if (arrComponent.Length > 0)
                    {
                        // Index 1 of the node ID is read whatever the node type is, so a grouping
                        // node yields whatever Converter.CastToInt makes of its second part.
                        rateKey = Converter.CastToInt(arrComponent[1]);

                        // A key of 1 or below skips every usage check and leaves canDelete false,
                        // so the cannot-delete message follows.
                        if (rateKey > 1)
                        {
                            res += cstCol.Load();
                            canDelete = true;
                            foreach (IContractorCost cost in cstCol)
                            {
                                if (cost.ContractRate.RateKey.Equals(rateKey))
                                {
                                    canDelete = false;
                                    break;
                                }
                            }

                            // Group project costs are searched only when no contractor cost uses
                            // the rate.
                            if (canDelete)
                            {
                                res += gpCstCol.Load();
                                foreach (IGroupProjectContractorCost gpCost in gpCstCol)
                                {
                                    if (gpCost.ContractRate.RateKey.Equals(rateKey))
                                    {
                                        canDelete = false;
                                        break;
                                    }
                                }
                            }

                            // Inspection costs are searched last, again only while no earlier
                            // match was found.
                            if (canDelete)
                            {
                                res += insCstCol.Load();
                                foreach (IContractorInspectionCost insCost in insCstCol)
                                {
                                    if (insCost.ContractRate.RateKey.Equals(rateKey))
                                    {
                                        canDelete = false;
                                        break;
                                    }
                                }
                            }
                        }
                        // Ask user if they want to confirm deletion of a Rate
                        if (canDelete && res.IsSuccess)
                        {
                            // When any collection load failed, res is not successful and neither
                            // the confirmation nor the refusal message is shown.
                            string tmpStr = "";
                            res += base.LoadLocalString(ref tmpStr, "ConfirmRateDelete");
                            // The full node ID is saved before the confirmation opens because the
                            // confirmation delegate reads it from state rather than from its own
                            // parameters.
                            this.SaveStateValue(SV_DeletedRate, NodeSelected);

                            // No is the default button, and OnReturnDeleteRateConfirm receives the
                            // user's answer.
                            this.OpenMessageBox(tmpStr, CmdShowMessageBox.MessageBoxType.ErrorYesNo, new Welririx.UI.Web.Events.EventDelegate(this.OnReturnDeleteRateConfirm), CmdShowMessageBox.MessageBoxButton.No);

                        }
                        else if (res.IsSuccess)
                        {
                            // Reached when the rate is in use or its key is 1 or below; the text
                            // comes from the "CanNotDeleteRate" resource.
                            string tmpstr = "";
                            res += LoadLocalString(ref tmpstr, "CanNotDeleteRate");
                            res += OpenMessageBox(tmpstr);
                        }
                    }
                }
            }
                
            return res;
        }

        /// <summary>
        /// Runs after the delete confirmation. It acts only when the first parameter reads "YES" in
        /// any letter case; any other answer, or no parameters, returns Success with nothing
        /// changed.
        /// </summary>
        public Result OnReturnDeleteRateConfirm(params object[] p_parameters)
        {
            Result res = Result.Success;
            int rateKey = 0;

            IServiceContractRate rate = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRate", this.CurrentUser) as IServiceContractRate;

            if (p_parameters != null && p_parameters.Length > 0)
            {
                if (p_parameters[0].ToString().ToUpper().Equals("YES"))
                {
                    // The tree selection state must still be available, although the rate to
                    // delete is taken from the saved node ID and not from it.
                    TreeSelectionState tss = this.GetControlValueContaining("trRates") as TreeSelectionState;
                    if (tss != null)
                    {
                        // The value is the node ID saved by OnDeleteRates. The integer 0 stored in
                        // InitialLoad becomes null here, which stops the delete.
                        string NodeSelected = this.GetStateValue(SV_DeletedRate) as string;
                        if (NodeSelected != null && NodeSelected.Length > 0)
                        {
                            string[] arrComponent = NodeSelected.Split('¿');

                            // For a saved ID of "Rates¿57", the key is 57.
                            rateKey = Converter.CastToInt(arrComponent[1]);
                            rate.RateKey = rateKey;

                            res += rate.Load();

                            // The delete runs in the "DeleteRate" transaction. The load result
                            // above is added to res, so a failed load also leads to a rollback.
                            rate.BeginTransaction("DeleteRate");
                            res += rate.Delete();

                            // On commit the whole rates tab and tree are rebuilt so the deleted
                            // rate disappears; that rebuild's result is not added to res.
                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                rate.CommitTransaction("DeleteRate");
                                // refresh tree to show not including the deleted rate
                                
                                this.OnLoadRatesPage(0);
                            }
                            else
                            {
                                // Rolled back when the delete fails or reports no data found, and
                                // the tree is then left as it was.
                                rate.RollBackTransaction("DeleteRate");
                            }
                        }
                    }
                }
            }
            return res;
        }
        

        #endregion
        

        #region Structs
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Static field with no initializer, so it holds 0 until something assigns it.
            /// </summary>
            public static long ComponentIsNull;

        }

        #endregion
	}
}
