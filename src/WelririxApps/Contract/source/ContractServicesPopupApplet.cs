/*
 * Drives a popup search that lets the user browse service contracts as a tree (contract,
 * contractor, section, subsection, reference) and return one contract line item. InitView stores
 * the trimmed search values in applet state and opens the popup. InitialLoad copies those values
 * into the edit boxes and builds the root contract nodes; PerformSearch rereads the boxes, deletes
 * the old roots and rebuilds them. Each ExpandNode call splits the clicked node id, whose
 * '*'-separated segments carry the keys of the node and all its ancestors, queries rates or line
 * items filtered by those keys plus the saved search text, and adds one child per distinct value.
 * OnSelect reads the contract key, contractor and line item key back out of the same id and closes
 * the view, modally or not, according to the saved flag.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.Contract;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Contract
{
	/// <summary>
	/// App to search for contract line items to add to a workorder.
	/// </summary>
	public class ContractServicesPopupApplet : SearchApplet
	{
		#region Member Variables
		/// <summary>
		/// State key for the Hashtable of every tree node added so far, keyed by full node id.
		/// AddChildNodesToTree adds to it and RemoveTreeNodes reads it to delete the root nodes.
		/// </summary>
		private String SV_htNodes = "SV_Nodes";
		/// <summary>
		/// The following keys hold the current search filters as strings. ExpandNode reads them on
		/// every expansion, and CleanUpStateSettings clears all of them.
		/// </summary>
		private String SV_Contract = "SV_Contract";
		private String SV_Contractor = "SV_Contractor";
		private String SV_Section = "SV_Section";
		private String SV_Subsection = "SV_Subsection";
		private String SV_Reference = "SV_Reference";
		private String SV_Description = "SV_Description";
		/// <summary>
		/// Holds the bool saved by the six-argument InitView. When it is missing, both InitView and
		/// OnSelect take the non-modal path.
		/// </summary>
		private String SV_Modal = "SV_Modal";

		#endregion

		#region Starting Points

		/// <summary>
		/// Saves the search values and opens the search window.
		/// </summary>
		public Result InitView(String p_ContractKey, String p_Contractor, String p_Section, String p_Subsection, String p_Reference)
		{
            // Each filter is stored trimmed, with null turned into an empty string, so InitialLoad
            // can call Trim and ExpandNode can call ToString on the state values without a null
            // check.
            Result result = Result.Success;   // assume success

			// This section sets the variables making up the search.
			if (p_ContractKey != null)
			{
				SaveStateValue(SV_Contract, p_ContractKey.Trim());
			}
			else
			{
                SaveStateValue(SV_Contract, "");
			}

			if (p_Contractor != null)
			{
				SaveStateValue(SV_Contractor, p_Contractor.Trim());
			}
			else
			{
                SaveStateValue(SV_Contractor, "");
			}

			if (p_Section != null)
			{
                SaveStateValue(SV_Section, p_Section.Trim());
			}
			else
			{
                SaveStateValue(SV_Section, "");
			}

			if (p_Subsection != null)
			{
                SaveStateValue(SV_Subsection, p_Subsection.Trim());
			}
			else
			{
                SaveStateValue(SV_Subsection, "");
			}

			if (p_Reference != null)
			{
                SaveStateValue(SV_Reference, p_Reference.Trim());
			}
			else
			{
                SaveStateValue(SV_Reference, "");
			}
			//This initiializes the description filter field
            SaveStateValue(SV_Description, "");

			// The modal flag is read here, so the six-argument overload must save it before
			// delegating. When no flag was ever saved, the plain window branch is taken.
			if (result.IsSuccess)
			{
				//Pops off a modal window.  This is for when the user is starting from the search screen.
				if (GetStateValue(SV_Modal) != null && ((bool)GetStateValue(SV_Modal)) == true)
				{
                    // Both branches open the same page at 550 by 536; only the modal call passes a
                    // title.
                    result += OpenModalWindow(PagePath+"/ContractServicesPopup.aspx", 550, 536, "Contract Line Item Search");
				}
				else //Otherwise just a regular window.  This is for when the user is starting from the tab.
				{
					result += OpenWindow(PagePath+"/ContractServicesPopup.aspx", 550, 536);
				}
			}


			
			return result;
		}

		
		//This one allows the applet to initialize in search or tab mode.
		public Result InitView(String p_ContractKey, String p_Contractor, String p_Section, String p_Subsection, String p_Reference, bool bModal)
		{
			Result result = Result.Success;   // assume success
			// Saving SV_Modal before the call matters because the five-argument InitView reads it
			// to choose the window kind.
			SaveStateValue(SV_Modal, bModal);
			result = InitView(p_ContractKey, p_Contractor, p_Section, p_Subsection, p_Reference);
			return result;
		}



		#endregion
		#region Events

		//This needs to get overwritten because we're using a tree view.

        protected override Result InitialLoad() 
		{
            Result result = Result.Success;

			// Precondition: InitView must have stored strings under these keys first. A missing
			// key makes the as-cast yield null, and the Trim call then throws. Only non-blank
			// values overwrite the edit boxes, so a blank filter leaves whatever text the box
			// already shows.
			String sFormerSearch = NullDefault.StringDefault;
			sFormerSearch = GetStateValue(SV_Contract) as String;
			if (!sFormerSearch.Trim().Equals(""))
			{
				// These lookups use the SearchEdit_ prefixed names, while PerformSearch reads the
				// same boxes through GetDecoratedName.
				EditBox ebContract = FindControl("SearchEdit_ebContract") as EditBox;
				if(ebContract != null)
				{
					ebContract.Text = sFormerSearch;
				}
			}

			sFormerSearch = GetStateValue(SV_Contractor) as String;
			if (!sFormerSearch.Trim().Equals(""))
			{
				EditBox ebContractor = FindControl("SearchEdit_ebContractor") as EditBox;
				if(ebContractor != null)
				{
					ebContractor.Text = sFormerSearch;
				}
			}

			sFormerSearch = GetStateValue(SV_Section) as String;
			if (!sFormerSearch.Trim().Equals(""))
			{
				EditBox ebSection = FindControl("SearchEdit_ebSection") as EditBox;
				if(ebSection != null)
				{
					ebSection.Text = sFormerSearch;
				}
			}

			sFormerSearch = GetStateValue(SV_Subsection) as String;
			if (!sFormerSearch.Trim().Equals(""))
			{
				EditBox ebSubsection = FindControl("SearchEdit_ebSubsection") as EditBox;
				if(ebSubsection != null)
				{
					ebSubsection.Text = sFormerSearch;
				}
			}

			sFormerSearch = GetStateValue(SV_Reference) as String;
			if (!sFormerSearch.Trim().Equals(""))
			{
				EditBox ebReference = FindControl("SearchEdit_ebReference") as EditBox;
				if(ebReference != null)
				{
					ebReference.Text = sFormerSearch;
				}
			}

            // The root contract nodes are built once the boxes hold the saved filters.
            result += InitTree();

            return result;
		}


		//Needs to be overwritten because of all the extra state information.
        protected override void CleanUpStateSettings()
		{
			// Every key this class adds is cleared before the base cleanup, the node table
			// included, so a reopened popup starts with no stored nodes and no modal flag.
			ClearStateValue(SV_htNodes);
			ClearStateValue(SV_Contract);
			ClearStateValue(SV_Contractor);
			ClearStateValue(SV_Section);
			ClearStateValue(SV_Subsection);
			ClearStateValue(SV_Reference);
			ClearStateValue(SV_Description);
			ClearStateValue(SV_Modal);

            base.CleanUpStateSettings();

		}


		/// <summary>
		/// Determines whether to include/exclude rates and contract line items whose date has passed.
		/// </summary>
		private bool EffectiveOnly
		{
			get
			{
                // With no checkbox value the property returns true, so date filtering is on by
                // default; otherwise the checkbox's bool decides.
                if (GetControlValue("cbEffective") == null)
                    return true;
                return GetControlValue<bool>("cbEffective");
			}
		}


		/// <summary>
		/// This method is used in searching for line items.
		/// </summary>
		public override Result PerformSearch()
		{ 
			Result result = Result.Success;   // assume success
            // The old roots are deleted first so the rebuilt tree does not keep nodes from the
            // previous search.
            result += RemoveTreeNodes();

            //Sets the state values using the controls in the applet.
			if (GetControlValue(GetDecoratedName("ebContract")).ToString().Trim() != null)
			{
                // Each box value is trimmed and stored, replacing the filters InitView saved.
                // ExpandNode reads these state values rather than the boxes, so later expansions
                // use the latest search.
                SaveStateValue(SV_Contract, GetControlValue(GetDecoratedName("ebContract")).ToString().Trim());
			}
			else
			{
                SaveStateValue(SV_Contract, "");
			}

			if (GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim() != null)
			{
                SaveStateValue(SV_Contractor, GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim());
			}
			else
			{
                SaveStateValue(SV_Contractor, "");
			}

			if (GetControlValue(GetDecoratedName("ebSection")).ToString().Trim() != null)
			{
                SaveStateValue(SV_Section, GetControlValue(GetDecoratedName("ebSection")).ToString().Trim());
			}
			else
			{
                SaveStateValue(SV_Section, "");
			}

			if (GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim()!= null)
			{
                SaveStateValue(SV_Subsection, GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim());
			}
			else
			{
                SaveStateValue(SV_Subsection, "");
			}

			if (GetControlValue(GetDecoratedName("ebReference")).ToString().Trim() != null)
			{
                SaveStateValue(SV_Reference, GetControlValue(GetDecoratedName("ebReference")).ToString().Trim());
			}
			else
			{
                SaveStateValue(SV_Reference, "");
			}

			if (GetControlValue(GetDecoratedName("ebSearch")).ToString().Trim() != null)
			{
                // The description is stored as typed, without trimming. BuildLineItemWhere trims
                // it when building filters, while BuildContWhere uses it as stored.
                SaveStateValue(SV_Description, GetControlValue(GetDecoratedName("ebSearch")).ToString());
			}
			else
			{
                SaveStateValue(SV_Description, "");
			}

            // Root nodes are rebuilt from the newly saved filters.
            result += InitTree(); 
			return result;
		}



		/// <summary>
		/// This method is used when an item is hit on the tree.  It set the tree options for the selection.
		/// </summary>
		public Result ExpandNode()
		{
            Result result = Result.Success;   // assume success

			// ActionNodeId is the full id of the clicked node. Splitting it on '*' yields the
			// node's type first, then the values of the node and its ancestors, in the layout
			// built by AddChildNodesToTree.
			TreeSelectionState oTree = GetControlValue("trTree") as TreeSelectionState;

			String sActionNode = oTree.ActionNodeId.Trim();
            // Example: a section id has the form
            // Sect*lineItemKey*section*Cntr*contractorId*Cont*contractId*contractKey, so index 4
            // is the contractor id and index 7 the contract key. The contractor level adds two
            // segments and each deeper level adds three, which is where indexes 2, 4, 7, 10 and 13
            // come from. These fixed positions hold only while no embedded value contains '*'.
            String[] sNodes = sActionNode.Split(new char[] {'*'});


            // One line item collection serves the Cntr, Sect and Sub branches; each branch loads
            // it once.
            IServiceContractLineItemCollection oLineItems = ServerApplication.NewComponent("Welririx.Contract.ServiceContractLineItemCollection", CurrentUser) as IServiceContractLineItemCollection;
			// The filters come from state saved by InitView or PerformSearch, so these keys must
			// already be set for ToString to work.
			String sContractor = (GetStateValue(SV_Contractor)).ToString();
			String sSection = (GetStateValue(SV_Section)).ToString();
			String sSubsection = (GetStateValue(SV_Subsection)).ToString();
			String sReference = (GetStateValue(SV_Reference)).ToString();
			String sDescription = (GetStateValue(SV_Description)).ToString();

			if (oTree != null)//Go to the next tree level
			{
				if (sNodes[0].Trim() != "")
				{
					// The switch is on the clicked node's own type and adds the next level down.
					// Cont gets contractors, Cntr gets sections, Sect gets subsections and Sub
					// gets references. Ref nodes have no case and add nothing.
					switch (sNodes[0])
					{
						case "Cont"://Contractor

                        ArrayList ContractorIdentities = new ArrayList();

                        // Contractors are found through rates, not line items, because the
                        // contractor hangs off the rate.
                        IServiceContractRateCollection oRates = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRateCollection", CurrentUser) as IServiceContractRateCollection;

                        // sNodes[1] is the clicked node's own value, here the contract id; a blank
                        // one adds no children.
                        if (!sNodes[1].Trim().Equals(""))
                        {
                            DBOperativeCollection conWhere;
                            // sNodes[2] is the contract key of the clicked Cont node.
                            BuildContWhere(out conWhere, sNodes[2], sContractor, sSection, sSubsection, sReference, sDescription);
                            result += oRates.Load(conWhere);

                            foreach (IServiceContractRate oSCR in oRates)
                            {
                                bool hasChildren = false;

                                // A contractor is marked expandable when the rate's line item has
                                // a non-blank section, subsection, reference or description. Only
                                // the flag from the first rate seen for that contractor counts,
                                // because later rates for the same contractor are skipped below.
                                if (oSCR.ContractLineItem.Section.Trim().Length > 0 || oSCR.ContractLineItem.Subsection.Trim().Length > 0 || oSCR.ContractLineItem.Reference.Trim().Length > 0 || oSCR.ContractLineItem.Description.Trim().Length > 0)
                                {
                                    hasChildren = true;
                                }

                                // Each contractor is kept once because several rates can share a
                                // contractor, and Hashtable.Add in AddChildNodesToTree throws on a
                                // repeated node id.
                                if (!ContractorIdentities.Contains(oSCR.ContractorContact.ContractorId))
                                {
                                    ContractorIdentities.Add(oSCR.ContractorContact.ContractorId);
                                    result += AddChildNodesToTree(oSCR.ContractorContact.ContractorId + "*" + oTree.ActionNodeId, oSCR.ContractorContact.ContractorId, oTree.ActionNodeId, "Cntr", true, hasChildren);
                                }
                            }
                        }

						break;
						case "Cntr"://Section

                        //This is for showing the sections, it needs to be gotten through the object model so that the list won't double up.
                        ArrayList Sections = new ArrayList();
                        // In a Cntr id, sNodes[1] is the contractor id and sNodes[4] the contract
                        // key.
                        if (!sNodes[1].Trim().Equals(""))
                        {
                            DBOperativeCollection sWhere;
                            // startLikeCompare 2 makes the contract key and contractor exact
                            // matches, while section and the later filters are Like matches.
                            BuildLineItemWhere(out sWhere, sNodes[4], 2, sNodes[1], sSection, sSubsection, sReference, sDescription);
                            result += oLineItems.Load(sWhere);

                            foreach (IServiceContractLineItem o in oLineItems)
                            {
                                // Sections are deduplicated by text. The node takes the key of the
                                // first line item seen with that section, and that is the key
                                // OnSelect returns.
                                if (!Sections.Contains(o.Section))
                                {
                                    Sections.Add(o.Section);
                                    // A section that has a subsection or reference becomes an
                                    // expandable node with the unavailable icon (enabled false).
                                    // Otherwise it becomes a selectable leaf labelled with its
                                    // description.
                                    if (o.Subsection.Trim().Length > 0 || o.Reference.Trim().Length > 0)
                                    {
                                        result += AddChildNodesToTree(o.ContractLineItemKey + "*" + o.Section + "*" + oTree.ActionNodeId, o.Section, oTree.ActionNodeId, "Sect", false, true);
                                    }
                                    else //no sub
                                    {
                                        String sDescrip = " ()";

                                        // Example: an 80-character description is shown as " ( "
                                        // plus its first 50 characters plus " )", and an empty one
                                        // as " ()".
                                        if (o.Description.Length > 50)
                                        {
                                            sDescrip = " ( " + o.Description.Substring(0, 50) + " )";
                                        }
                                        else if (o.Description.Length > 0)
                                        {
                                            sDescrip = " ( " + o.Description.Substring(0, o.Description.Length) + " )";
                                        }
                                        result += AddChildNodesToTree(o.ContractLineItemKey.ToString() + "*" + o.Section + "*" + oTree.ActionNodeId, o.Section + sDescrip, oTree.ActionNodeId, "Sect", true, false);
                                    }
                                }
                            }
                        }
						break;
						case "Sect":
                        ArrayList Subsections = new ArrayList();
                        // In a Sect id, sNodes[2] is the section text, sNodes[4] the contractor id
                        // and sNodes[7] the contract key.
                        if (!sNodes[1].Trim().Equals(""))
                        {
                            DBOperativeCollection subWhere;
                            // startLikeCompare 3 adds the section to the exact matches.
                            BuildLineItemWhere(out subWhere, sNodes[7], 3, sNodes[4], sNodes[2], sSubsection, sReference, sDescription);
                            result += oLineItems.Load(subWhere);

                            foreach (IServiceContractLineItem o in oLineItems)
                            {
                                if (!Subsections.Contains(o.Subsection))
                                {
                                    Subsections.Add(o.Subsection);

                                    // A non-blank subsection becomes an expandable node. A blank
                                    // subsection with a reference becomes a leaf whose label is
                                    // only the description part. A blank subsection is recorded in
                                    // the list on first sight, so only the first line item with no
                                    // subsection is considered.
                                    if (o.Subsection.Trim().Length > 0)
                                    {
                                        result += AddChildNodesToTree(o.ContractLineItemKey + "*" + o.Subsection + "*" + oTree.ActionNodeId, o.Subsection, oTree.ActionNodeId, "Sub", false, true);
                                    }
                                    else if (o.Reference.Trim().Length > 0)//There are no subsections
                                    {
                                        String sDescrip = " ()";

                                        if (o.Description.Length > 50)
                                        {
                                            sDescrip = " ( " + o.Description.Substring(0, 50) + " )";
                                        }
                                        else if (o.Description.Length > 0)
                                        {
                                            sDescrip = " ( " + o.Description.Substring(0, o.Description.Length) + " )";
                                        }
                                        // The blank subsection still leaves an empty segment
                                        // between separators, so OnSelect finds the keys at the
                                        // usual Sub positions.
                                        result += AddChildNodesToTree(o.ContractLineItemKey.ToString() + "*" + o.Subsection + "*" + oTree.ActionNodeId, o.Subsection + sDescrip, oTree.ActionNodeId, "Sub", true, false);
                                    }
                                }
                            }
                        }
						break;
						case "Sub": //last level

                        // In a Sub id, sNodes[2] is the subsection, [5] the section, [7] the
                        // contractor id and [10] the contract key. startLikeCompare 4 makes all of
                        // them exact matches and leaves reference and description as Like filters.
                        if (!sNodes[1].Trim().Equals(""))
                        {
                            DBOperativeCollection subWhere;
                            BuildLineItemWhere(out subWhere, sNodes[10], 4, sNodes[7], sNodes[5], sNodes[2], sReference, sDescription);
                            result += oLineItems.Load(subWhere);
                            ArrayList Reference = new ArrayList();

                            foreach (IServiceContractLineItem o in oLineItems)
                            {
                                // References are deduplicated by text, and each one becomes a
                                // selectable leaf with no children.
                                if (!Reference.Contains(o.Reference))
                                {
                                    Reference.Add(o.Reference);
                                    String sDescrip = " ()";

                                    if (o.Description.Length > 50)
                                    {
                                        sDescrip = " ( " + o.Description.Substring(0, 50) + " )";
                                    }
                                    else if (o.Description.Length > 0)
                                    {
                                        sDescrip = " ( " + o.Description.Substring(0, o.Description.Length) + " )";
                                    }
                                    result += AddChildNodesToTree(o.ContractLineItemKey.ToString() + "*" + o.Reference + "*" + oTree.ActionNodeId, o.Reference + sDescrip, oTree.ActionNodeId, "Ref", true, false);
                                }
                            }
                        }
						break;

					}
                }
            }


            return result;
		}

		/// <summary>
		/// Builds a node whose id is NodeType, '*', then NodeID, records it in the state table and
		/// queues a page command that adds it to the client tree. Callers end NodeID with the
		/// parent's full id, which is how every id carries all of its ancestors' keys.
		/// </summary>
		private Result AddChildNodesToTree(String NodeID, String DisplayName, String ParentNodeID, String NodeType, bool enabled, bool hasChildren)
		{
            Result result = Result.Success;   // assume success
			// The enabled flag only changes the icon, and only for Sect and Sub nodes.
			TreeNodeWeb oTree = new TreeNodeWeb(NodeType + "*" + NodeID, DisplayName);
			oTree.IsSortedByText = true;

			// The table is read, changed and saved back on each call, so every node added during
			// the popup's life stays recorded.
			Hashtable htNodes = GetStateValue(SV_htNodes) as Hashtable;
			if (htNodes == null)
			{
				htNodes = new Hashtable();
			}
			// Hashtable.Add throws on an id already present, which is why callers filter out
			// duplicate values before calling.
			htNodes.Add(oTree.NodeId, oTree);
			SaveStateValue(SV_htNodes, htNodes);

			// A type not listed here queues no command, though the node is still recorded in the
			// table.
			switch (NodeType)
			{
				// Cont nodes go in as roots and ignore ParentNodeID; every other type is attached
				// under ParentNodeID.
				case "Cont":
					oTree.IsInitiallyExpanded = false;
					oTree.IconUrl = "multifolder";
					oTree.MightHaveChildren = hasChildren;
					result += Page.AddCommand(new CmdAddRootTreeNode("trTree", oTree));
					break;
				case "Cntr":
					oTree.IsInitiallyExpanded = false;
					oTree.IconUrl = "folder";
					oTree.MightHaveChildren = hasChildren;
					result += Page.AddCommand(new CmdAddTreeNode("trTree", ParentNodeID, oTree, false));
					break;
				case "Sect":
				case "Sub":
					oTree.IsInitiallyExpanded = false;
					oTree.IconUrl = "page";
					if(enabled == false){
						oTree.IconUrl = "pageunavail";
					}
					oTree.MightHaveChildren = hasChildren;
					result += Page.AddCommand(new CmdAddTreeNode("trTree", ParentNodeID, oTree, false));
					break;
				case "Ref":
					oTree.IsInitiallyExpanded = false;
					oTree.IconUrl = "page";
					oTree.MightHaveChildren = hasChildren;
					result += Page.AddCommand(new CmdAddTreeNode("trTree", ParentNodeID, oTree, false));
					break;
			}
		
			return result;
		}
		#endregion

		#region This is for closing the applet

		/// <summary>
		/// This version of OnSelect is used if a node it hit on the final list of the tree
		/// </summary>
		public Result OnSelect()
		{
			Result result = Result.Success;   // assume success
			TreeSelectionState oTree = GetControlValueContaining("trTree") as TreeSelectionState;
			bool success = false;
			
			if (oTree != null)
			{		
				// These defaults mean nothing was found. Cont and Cntr nodes never set the line
				// item key, so selecting them fails the test below and shows the message.
				int iContractKey = 1;
				String sContractor = "";

				String sActionNode = oTree.ActionNodeId;

				int iBaseSCLIKey = 1;

				if (sActionNode != null && sActionNode.Length > 0)
				{
					// Uses the same positional layout as ExpandNode, extended by one level. In a
					// Ref id, index 1 is the line item key, 10 the contractor id and 13 the
					// contract key.
					String[] sNodes = sActionNode.Split(new char[] {'*'});
					switch (sNodes[0])
					{
						case "Cont":
                        iContractKey = Converter.CastToInt(sNodes[2]);
							break;
						case "Cntr":
                        iContractKey = Converter.CastToInt(sNodes[4]);
							sContractor = sNodes[1];
							break;
						case "Sect":
                        iContractKey = Converter.CastToInt(sNodes[7]);
							sContractor = sNodes[4];
							iBaseSCLIKey = Converter.CastToInt(sNodes[1]);
							break;
						case "Sub":
                        iContractKey = Converter.CastToInt(sNodes[10]);
							sContractor = sNodes[7];
							iBaseSCLIKey = Converter.CastToInt(sNodes[1]);
							break;
						case "Ref":
                        iContractKey = Converter.CastToInt(sNodes[13]);
							sContractor = sNodes[10];
							iBaseSCLIKey = Converter.CastToInt(sNodes[1]);
							break;
					}

                    // Only a line item key above 1 counts as a selection. The close call hands
                    // back the contract key, contractor id and line item key.
                    if (iBaseSCLIKey > 1)
                    {
                        success = true;
                        // The modal flag saved through InitView decides which close call is used.
                        if (GetStateValue(SV_Modal) != null && ((bool)GetStateValue(SV_Modal)) == true)//if there is a modal window...
                        {
                            //This is just for when the search is opened with a search window.  This auto-closes the search window and sends back the key.
                            CloseModalView(true, iContractKey, sContractor, iBaseSCLIKey);
                        }
                        else
                        {
                            //This is just for when the search is opened in a frame.  This merely sends back the key for when you hit select on the applet.
                            CloseView(true, iContractKey, sContractor, iBaseSCLIKey);
                        }
                    }
				}
			}

			// Reached when there is no tree value, the action id is empty, or the chosen node
			// carries no line item key.
			if (!success)//and nothing has been chosen
			{
                OpenMessageBox(LoadLocalString("ValidNodeNotSelected"));	
			}

			return result;
		}
		#endregion
		#region Tree Functions

		/// <summary>
		/// This removes all of the contract nodes from the applet.
		/// </summary>
		public Result RemoveTreeNodes()
		{
			Result result = Result.Success;   // assume success
		
			//This removes all of the contract tree nodes, which have to be moved if somethings changed.

			Hashtable htNodes = GetStateValue(SV_htNodes) as Hashtable;
			
			// Only Cont roots get delete commands. The whole table, child entries included, is
			// then cleared and saved.
			if (htNodes != null)
			{
				String[] sNodes;
				IDictionaryEnumerator dicEnum = htNodes.GetEnumerator();

				while (dicEnum.MoveNext()) //goes through all the nodes that are stored...
				{
					// Keys are full node ids, so the first segment is the node type.
					sNodes = dicEnum.Key.ToString().Trim().Split(new char[] {'*'});
					if (sNodes[0].Equals("Cont"))
					{
						Page.AddCommand(new CmdTreeDeleteNode("trTree", dicEnum.Key.ToString()));
					}
				}
				// Clearing after the loop rather than inside it keeps the enumerator valid, since
				// changing a Hashtable invalidates its enumerator.
				htNodes.Clear();

				//And resaves the htNodes.
				SaveStateValue(SV_htNodes, htNodes);
			}

			return result;
		}

		/// <summary>
		/// This initializes the tree with the search columns. 
		/// </summary>
		private Result InitTree()
		{
			Result result = Result.Success;   // assume success		

			IServiceContractCollection oContracts = ServerApplication.NewComponent("Welririx.Contract.ServiceContractCollection", CurrentUser) as IServiceContractCollection;

			//this grabs all the valid contracts...
			SqlBuilder oSql;
			ArrayList aKeys;

			// GetSearchWheres supplies the base where clause; the contractor and date conditions
			// below are appended to its WhereOperatives.
			result += GetSearchWheres(out oSql, out aKeys);
            String tableAlias = "Contract";

            // Adds an IsTrue condition on the contractor id reached through line items and rates,
            // under the same Contract alias.
            oSql.AddWhereIDOperativeByCommonID(new IDOperativeByCommonID(tableAlias, "ServiceContract.ContractLineItems.ServicesRates.ContractorContact.ContractorId", ComparisonOperator.IsTrue, " "));

            // AddDateChecks appends to the same collection that is loaded next.
            result += AddDateChecks(oSql.WhereOperatives);
			
			result += oContracts.Load(oSql.WhereOperatives);

			bool success = false;
            ArrayList ContractKeys = new ArrayList();
            foreach (IServiceContract oContract in oContracts)
			{
				success = true;
                // The key list keeps one root per contract key even if the collection holds the
                // same contract more than once, since Hashtable.Add would throw on a repeated node
                // id.
                if (ContractKeys.Contains(oContract.ContractKey))
                {
                    success = false;
                }
				if (success)
				{
					
                    // The root id is Cont*contractId*contractKey; ExpandNode and OnSelect read the
                    // contract key at index 2.
                    result += AddChildNodesToTree(oContract.ContractID + "*" + oContract.ContractKey.ToString() , oContract.ContractID, null, "Cont", true, true);
					ContractKeys.Add(oContract.ContractKey);
				}
			}

			return result;
		}


		/// <summary>
		/// Uses the EffectiveOnly property to add to the where statements that would limit effective dates.
		/// </summary>
		private Result AddDateChecks(DBOperativeCollection oWhere)
		{
			Result result = Result.Success;   // assume success
			// When EffectiveOnly is false, no date conditions are added.
			if (EffectiveOnly)
			{
				DBOperativeCollection lmosE = new DBOperativeCollection();
				DBOperativeCollection lmosC = new DBOperativeCollection();
				DBOperativeCollection lmosR = new DBOperativeCollection();
                DBOperativeCollection lmosT = new DBOperativeCollection();

				String tableAlias = "Contract";
				// With asOfDate as today, an expire date of today fails Gt and is excluded, while
				// an effective date of today passes Lte and is included.
				DateTime asOfDate = ServerApplication.GetDateToday();

				// Each group pairs a comparison with an IsNull test, joined by Or inside and And
				// outside, so a missing date keeps the row. The four groups cover rate expiry,
				// rate effective date, contract expiry and contract effective date.
				lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ContractLineItems.ServicesRates.ExpireDate",ComparisonOperator.Gt, asOfDate));
				lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ContractLineItems.ServicesRates.ExpireDate",ComparisonOperator.IsNull, null) );
				oWhere.Add(new IDOpNestCollection(lmosE, Concatinator.Or, Concatinator.And) );	
	
				lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ContractLineItems.ServicesRates.EffectiveDate", ComparisonOperator.Lte, asOfDate));
				lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ContractLineItems.ServicesRates.EffectiveDate", ComparisonOperator.IsNull, null));
				oWhere.Add(new IDOpNestCollection(lmosC, Concatinator.Or, Concatinator.And) );	
				
				lmosR.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ExpireDate", ComparisonOperator.Gt, asOfDate));
				lmosR.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.ExpireDate", ComparisonOperator.IsNull, null));
				oWhere.Add(new IDOpNestCollection(lmosR, Concatinator.Or, Concatinator.And) );	
	
				lmosT.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.EffectiveDate", ComparisonOperator.Lte, asOfDate));
				lmosT.Add(new IDOperativeByCommonID(tableAlias, "ServiceContract.EffectiveDate", ComparisonOperator.IsNull, null));
				oWhere.Add(new IDOpNestCollection(lmosT, Concatinator.Or, Concatinator.And) );	
			}

			return result;
		}


		/// <summary>
		/// These are the filters for the tree, which are passed into the object model for the searches.
		/// </summary>
		private Result BuildLineItemWhere(out DBOperativeCollection oWhere, String sContractKey, int startLikeCompare, String sContractor, String sSection, String sSubsection, String sReference, String sDescription)
		{
			Result result = Result.Success;   // assume success
		
			oWhere = new DBOperativeCollection();
			String tableAlias= "Contract";
			String colName = "";			// Column/field name to use
			String sFieldValue = "";		// Text to search against.

			// objNames and sFieldValues are parallel lists, so index i pairs a column with its
			// value. The order also sets the startLikeCompare levels: 0 contract key, 1
			// contractor, 2 section, 3 subsection, 4 reference, 5 description.
			ArrayList objNames = new ArrayList();
			objNames.Add("ServiceContractLineItem.Contract.ContractKey");
			objNames.Add("ServiceContractLineItem.ServicesRates.ContractorContact.ContractorId");
			objNames.Add("ServiceContractLineItem.Section");
			objNames.Add("ServiceContractLineItem.Subsection");
			objNames.Add("ServiceContractLineItem.Reference");
			objNames.Add("ServiceContractLineItem.Description");

			ArrayList sFieldValues = new ArrayList();
			sFieldValues.Add(sContractKey);
			sFieldValues.Add(sContractor);
			sFieldValues.Add(sSection);
			sFieldValues.Add(sSubsection);
			sFieldValues.Add(sReference);
			sFieldValues.Add(sDescription);

			for (int i = 0; i < objNames.Count; i++)
			{

				// Values are trimmed, and blank ones add no condition, so an empty filter matches
				// everything.
				sFieldValue = sFieldValues[i].ToString().Trim();
				colName = objNames[i].ToString();

				if (sFieldValue.Length > 0)
				{
					// Example with startLikeCompare 3, a key of 12, contractor AB, section S1, a
					// blank subsection and reference R: indexes 0 to 2 use Eq, the subsection adds
					// nothing and the reference uses Like.
					if (i >= startLikeCompare) //these will be the less  detailed areas, i.e. the fields not set in any further tree levels.  If it's more detailed, it has to be "equals", if it's less detailed than the level, it can be "like".
					{
						oWhere.Add(new IDOperativeByCommonID(tableAlias, colName, ComparisonOperator.Like, sFieldValue));
					}
					else
					{
						oWhere.Add(new IDOperativeByCommonID(tableAlias, colName, ComparisonOperator.Eq, sFieldValue));
					}
				}
			}

			//This whole part is for adding the effective dates.
			if (EffectiveOnly)
			{
				// Applies the same effective date rule as AddDateChecks, but to the line item's
				// own dates.
				DBOperativeCollection lmosE = new DBOperativeCollection();
				DBOperativeCollection lmosC = new DBOperativeCollection();
				
				DateTime asOfDate = ServerApplication.GetDateToday();

				lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractLineItem.ExpireDate", ComparisonOperator.Gt, asOfDate));
				lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractLineItem.ExpireDate", ComparisonOperator.IsNull, null) );
				oWhere.Add(new IDOpNestCollection(lmosE, Concatinator.Or, Concatinator.And) );	
	
				lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractLineItem.EffectiveDate", ComparisonOperator.Lte, asOfDate));
				lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractLineItem.EffectiveDate", ComparisonOperator.IsNull, null) );
				oWhere.Add(new IDOpNestCollection(lmosC, Concatinator.Or, Concatinator.And) );	
			}

			return result;
		}



		/// <summary>
		/// Filters rates for one contract. Unlike BuildLineItemWhere, every search value is a Like
		/// match and values are not trimmed here.
		/// </summary>
		private Result BuildContWhere(out DBOperativeCollection oWhere, String contractKey, String sContractor, String sSection, String sSubsection, String sReference, String sDescription)
		{
			Result result = Result.Success;   // assume success
		
			oWhere = new DBOperativeCollection();
			String tableAlias= "Contract";
			String colName = "";			// Column/field name to use
			String sFieldValue = "";		// Text to search against.

			ArrayList objNames = new ArrayList();
			objNames.Add("ServiceContractRate.ContractorContact.ContractorId");
			objNames.Add("ServiceContractRate.ContractLineItem.Section");
			objNames.Add("ServiceContractRate.ContractLineItem.Subsection");
            objNames.Add("ServiceContractRate.ContractLineItem.Reference");
            objNames.Add("ServiceContractRate.ContractLineItem.Description");

			ArrayList sFieldValues = new ArrayList();
			sFieldValues.Add(sContractor);
			sFieldValues.Add(sSection);
			sFieldValues.Add(sSubsection);
            sFieldValues.Add(sReference);
            sFieldValues.Add(sDescription);

			for (int i = 0; i < objNames.Count; i++)
			{

				// Values are used as stored; the filters saved by InitView and PerformSearch are
				// trimmed, except the description saved by PerformSearch.
				sFieldValue = sFieldValues[i].ToString();
				colName = objNames[i].ToString();

				if (sFieldValue.Length > 0)
				{
                    oWhere.Add(new IDOperativeByCommonID(tableAlias, colName, ComparisonOperator.Like, sFieldValue));
				}
			}

            //This is to get the rates from the contract.
            colName = "ServiceContractRate.Contract";
            // The contract key from the Cont node is always an exact match.
            oWhere.Add(new IDOperativeByCommonID(tableAlias, colName, ComparisonOperator.Eq, contractKey));

            //This whole part is for adding the effective dates.
            if (EffectiveOnly)
            {
                DBOperativeCollection lmosE = new DBOperativeCollection();
                DBOperativeCollection lmosC = new DBOperativeCollection();
                
                DateTime asOfDate = ServerApplication.GetDateToday();

                // Applies the same effective date rule to the rate's own dates.
                lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractRate.ExpireDate", ComparisonOperator.Gt, asOfDate));
                lmosE.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractRate.ExpireDate", ComparisonOperator.IsNull, null));
                oWhere.Add(new IDOpNestCollection(lmosE, Concatinator.Or, Concatinator.And));

                lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractRate.EffectiveDate", ComparisonOperator.Lte, asOfDate));
                lmosC.Add(new IDOperativeByCommonID(tableAlias, "ServiceContractRate.EffectiveDate", ComparisonOperator.IsNull, null));
                oWhere.Add(new IDOpNestCollection(lmosC, Concatinator.Or, Concatinator.And));
            }



            return result;
		}
		#endregion
		#region Utility Functions


		/// <summary>
		/// This opens up the Contractor Lookup Applet to choose a specific contractor.
		/// </summary>
		public Result OnSelectContractor()
		{
            Result result = Result.Success;   // assume success

			// The current box text is passed to the lookup, and ChangedContractorId is called back
			// with the lookup's result.
			String contractor = (String)GetControlValContaining("SearchEdit_ebContractor");
			result = CallChildApplet("Welririx.Resources.ContractorLookupApplet", new EventDelegate(ChangedContractorId), contractor);
			return result;
		}

		
		/// <summary>
		/// Puts the chosen contractor's id into the contractor search field.
		/// </summary>
		public Result ChangedContractorId(params object[] val)
		{
            Result result = Result.Success;   // assume success
			// val[0] must hold an int contact key. A value of -1 leaves the box unchanged.
			int contactKey = (int) val[0];
            if (contactKey != -1)
            {
                // The key loads a ContactIdentity, and its ContractorId, not the key itself, is
                // written to the box.
                IContactIdentity oIdentity = NewComponent("Welririx.Resources.ContactIdentity") as IContactIdentity;
                oIdentity.IdentityKey = contactKey;
                oIdentity.LoadByKey();
                SetControlValueContaining("SearchEdit_ebContractor", oIdentity.ContractorId);
            }
            return result;
		}
		#endregion
	}
}
