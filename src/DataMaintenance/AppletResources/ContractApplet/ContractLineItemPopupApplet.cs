/*
 * Drives a modal popup in which the user picks one line item of a service contract from a tree of
 * sections, subsections and references. InitView stores the contract key and trimmed starting
 * filters in applet state, then opens the popup page. InitialLoad copies those filters into the
 * edit boxes, creates the node table and runs PerformSearch. PerformSearch deletes the previous
 * tree, then LoadTree queries matching, currently dated line items through SearchComparison and
 * BuildLineItemWhere and queues node commands through AddChildNodesToTree. OnSelect turns the
 * chosen node id back into a line item key and closes the popup, while CleanUpStateSettings
 * removes the applet's state values.
 */
using System;
using Welririx.Core;
using Welririx.Core.Utility;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.EnterpriseCommonData;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Contract {
	public class ContractLineItemPopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Null filters are stored as empty strings, so InitialLoad can call Trim on them without a
		/// null check; InitView must therefore run before the popup loads.
		/// </summary>
		public Result InitView(int ContractKey, string sSection, string sSubsection, string sReference)
		{
			Result oResult = Result.Success;

			// The key is boxed as an int: LoadTree casts it back with (int), and SearchComparison
			// converts it to a string for the query.
			this.SaveStateValue("_ContractKey", ContractKey);

			if (sSection != null)
				this.SaveStateValue(SV_Section, sSection.Trim());
			else
				this.SaveStateValue(SV_Section, "");

			if (sSubsection != null)
				this.SaveStateValue(SV_Subsection, sSubsection.Trim());
			else
				this.SaveStateValue(SV_Subsection, "");

			if (sReference != null)
				this.SaveStateValue(SV_Reference, sReference.Trim());
			else
				this.SaveStateValue(SV_Reference, "");

			if (oResult.IsSuccess)
				oResult += this.OpenModalWindow(PagePath + "/ContractLineItemPopup.aspx", 550, 536, "Contract Line Item Search");

			return oResult;
		}

		protected override Result InitialLoad()
		{
			string sSearchValue = "";
			EditBox oControl;

			sSearchValue = (this.GetStateValue(SV_Section) as string);
			// Only non-empty filters are written, so a blank stored value leaves the box as it is.
			if (!sSearchValue.Trim().Equals(""))
			{
				// FindControl can return null when no control has this id, and the box is then
				// skipped.
				oControl = (EditBox)this.FindControl("ebSection");
				if (oControl != null)
					oControl.Text = sSearchValue;
			}

			sSearchValue = (this.GetStateValue(SV_Subsection) as string);
			if (!sSearchValue.Trim().Equals(""))
			{
				oControl = (EditBox)this.FindControl("ebSubsection");
				if (oControl != null)
					oControl.Text = sSearchValue;
			}
			
			sSearchValue = (this.GetStateValue(SV_Reference) as string);
			if (!sSearchValue.Trim().Equals(""))
			{
				oControl = (EditBox)this.FindControl("ebReference");
				if (oControl != null)
					oControl.Text = sSearchValue;
			}

			Result oResult = Result.Success;

			// A fresh, empty node table must be in state before PerformSearch, because
			// RemoveTreeNodes and AddChildNodesToTree both read it from SV_htNodes and use it
			// directly.
			System.Collections.Hashtable htNodes = new System.Collections.Hashtable();

			this.SaveStateValue(SV_htNodes, htNodes);

			oResult += this.PerformSearch();

			return oResult;
		}
		
		/// <summary>
		/// Runs the base cleanup, then clears the contract key, the three filters and the node
		/// table; any new state key added to this applet needs a matching clear here.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();
			ClearStateValue("_ContractKey");
			this.ClearStateValue(SV_Section);
			this.ClearStateValue(SV_Subsection);
			this.ClearStateValue(SV_Reference);
			this.ClearStateValue(SV_htNodes);
		}

		public Result PerformSearch()
		{
			Result oResult = Result.Success;
								
			// Emptying the node table first also keeps htNodes.Add in AddChildNodesToTree from
			// meeting ids left from the previous search.
			oResult += RemoveTreeNodes();
						
			string sSearchSection = "";
			string sSearchSubsection = "";
			string sSearchReference = "";
			string sSearchDescription = "";
			
			// Reads the four filter boxes by their decorated names; the description filter comes
			// from ebSearch.
			string osSearchSection = GetControlValue(GetDecoratedName("ebSection")).ToString();
			string osSearchSubsection = GetControlValue(GetDecoratedName("ebSubSection")).ToString();
			string osSearchReference = GetControlValue(GetDecoratedName("ebReference")).ToString();
			string osSearchDescription = GetControlValue(GetDecoratedName("ebSearch")).ToString();

			if (osSearchSection != null)
				sSearchSection = Converter.CastToString(osSearchSection);
			if (osSearchSubsection != null)
				sSearchSubsection = Converter.CastToString(osSearchSubsection);
			if (osSearchReference != null)
				sSearchReference = Converter.CastToString(osSearchReference);
			if (osSearchDescription != null)
				sSearchDescription = Converter.CastToString(osSearchDescription);

			oResult += LoadTree(sSearchSection, sSearchSubsection, sSearchReference, sSearchDescription);

			return oResult;
		}

		/// <summary>
		/// Builds the tree in three passes over the filtered rows. Each pass rewrites the gcSection
		/// or gcSubSection value of related rows to the id it created, prefixed with the owning
		/// line item key or with 0 for a placeholder. Later passes can then read the parent id from
		/// the row itself and can tell handled groups from new ones.
		/// </summary>
		private Result LoadTree(string sSection, string sSubSection, string sReference, string sDescription)
		{
			Result oResult = Result.Success;
			int iContractKey;

			iContractKey = (int)this.GetStateValue("_ContractKey");

			IServiceContract oContract = ServerApplication.NewComponent("Welririx.Contract.ServiceContract" , this.CurrentUser) as IServiceContract;
			
			System.Data.DataTable tbl = new System.Data.DataTable("dtTree");
			System.Data.DataRow row;
			System.Data.DataRow[] arrResult;

			System.Collections.ArrayList htSection = new System.Collections.ArrayList();
			System.Collections.ArrayList htSubSection = new System.Collections.ArrayList();

			string sSearchSection = NullDefault.StringDefault;

			tbl.Columns.Add(new System.Data.DataColumn("gcSection", typeof(System.String)));
			tbl.Columns.Add(new System.Data.DataColumn("gcSubSection", typeof(System.String)));
			tbl.Columns.Add(new System.Data.DataColumn("gcReference", typeof(System.String)));
			tbl.Columns.Add(new System.Data.DataColumn("gcContractLineItemKey", typeof(System.Int32)));
			tbl.Columns.Add(new System.Data.DataColumn("gcDescription", typeof(System.String)));

			oContract.ContractKey = iContractKey;
			oContract.LoadByKey();
						
			foreach (IServiceContractLineItem Item in oContract.ContractLineItems)
			{

				row = tbl.NewRow();			
				row["gcSection"] = Item.Section;
				row["gcSubSection"] = Item.Subsection;
				row["gcReference"] = Item.Reference;
				row["gcContractLineItemKey"] = Item.ContractLineItemKey;
				row["gcDescription"] = Item.Description;
				tbl.Rows.Add(row);	
			}

			tbl.AcceptChanges();

			// SearchComparison clears the rows just filled from the contract and refills the table
			// from the filtered query, so only matching items reach the tree.
			oResult += SearchComparison(ref tbl, sSection, sSubSection, sReference, sDescription);
	
			// arrAllRows and the Select results hold the same DataRow objects, so a column
			// rewritten through arrAllRows is also seen by the row being iterated.
			System.Data.DataRow[] arrAllRows = tbl.Select();
			// First pass: rows that have only a section are section headings, and each becomes an
			// enabled root node.
			arrResult = tbl.Select("gcSection <> '' AND gcSubSection = '' AND gcReference = ''");
				
			//for sections
			foreach (System.Data.DataRow Item in arrResult)
				{
				if (!Item["gcSection"].ToString().Trim().Equals(""))
				{
				// htSection holds key_section strings, which is the same form the section column
				// takes after the rewrite below; later passes test membership with the row's
				// current gcSection.
				htSection.Add(Item["gcContractLineItemKey"].ToString() + "_" + Item["gcSection"].ToString());
				// An empty description gives the suffix " ()", and one longer than 50 characters
				// keeps its first 50; for example, section A with description Labour is shown as
				// "A ( Labour )".
				string sDescription1 = " ()";
				if (Item["gcDescription"].ToString().Length > 50)
					sDescription1 = " ( " + Item["gcDescription"].ToString().Substring(0,50) + " )";
				else if (Item["gcDescription"].ToString().Length > 0)
					sDescription1 = " ( " + Item["gcDescription"].ToString().Substring(0, Item["gcDescription"].ToString().Length) + " )";

				// Example: line item key 12 with section A becomes root node Sect_12_A.
				AddChildNodesToTree(Item["gcContractLineItemKey"].ToString() + "_" + Item["gcSection"].ToString(), Item["gcSection"].ToString() + sDescription1, null, "Sect", true);
				sSearchSection = Item["gcSection"].ToString();
						// Every row in section A, this one included, has gcSection rewritten to
						// 12_A, so children use Sect_ plus that value as their parent id and later
						// passes see the section as handled.
						foreach(System.Data.DataRow rowval in  arrAllRows)
						{
							if (rowval["gcSection"].ToString().Equals(sSearchSection) )
							{
								rowval.BeginEdit();
								rowval["gcSection"] = Item["gcContractLineItemKey"].ToString() + "_" + sSearchSection;
								rowval.AcceptChanges();
							}
						}
					}
				}

			//for subsections
			arrResult = tbl.Select("gcSubSection <> '' AND gcReference = ''");
			// Second pass: rows that have a subsection but no reference. If the section has no
			// heading row, a disabled placeholder root Sect_0_A is added and the section's rows
			// are rewritten to 0_A.
			foreach (System.Data.DataRow Item in arrResult)
			{
				if (!Item["gcSection"].ToString().Trim().Equals("") && !htSection.Contains(Item["gcSection"].ToString()))
				{
					htSection.Add("0_" + Item["gcSection"].ToString());
					AddChildNodesToTree("0_" + Item["gcSection"].ToString(), Item["gcSection"].ToString(), null, "Sect", false);
					sSearchSection = Item["gcSection"].ToString();
					foreach(System.Data.DataRow rowval in  arrAllRows)
					{
						if (rowval["gcSection"].ToString().Equals(sSearchSection) )
						{
							rowval.BeginEdit();
							rowval["gcSection"] = "0_" + sSearchSection;
							rowval.AcceptChanges();
						}
					}
				}
				// The subsection id uses the already rewritten section; for example, key 15 under
				// 0_A with subsection S1 gives 15_0_A_S1 and node Sub_15_0_A_S1.
				htSubSection.Add(Item["gcContractLineItemKey"].ToString()+ "_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString());
 
				string sDescription2 = " ()";
				if (Item["gcDescription"].ToString().Length > 50)
					sDescription2 = " ( " + Item["gcDescription"].ToString().Substring(0,50) + " )";
				else if (Item["gcDescription"].ToString().Length > 0)
					sDescription2 = " ( " + Item["gcDescription"].ToString().Substring(0, Item["gcDescription"].ToString().Length) + " )";
					System.String sParentNode = "Sect_" + Item["gcSection"].ToString();
				AddChildNodesToTree(Item["gcContractLineItemKey"].ToString()+ "_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString(), Item["gcSubSection"].ToString() + sDescription2, sParentNode, "Sub", true);
				sSearchSection = Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString() ;
						// Rows whose section and subsection together equal 0_A_S1 get gcSubSection
						// 15_0_A_S1, which is both the htSubSection entry and, after Sub_, the
						// parent id for their references.
						foreach(System.Data.DataRow rowval in  arrAllRows)
						{
							if (sSearchSection.Equals(rowval["gcSection"].ToString() + "_" + rowval["gcSubSection"].ToString()))
							{
								rowval.BeginEdit();
								rowval["gcSubSection"] = Item["gcContractLineItemKey"].ToString() + "_" + sSearchSection; 
								rowval.AcceptChanges();
							}
						}
				}
						
			//for references
			foreach (System.Data.DataRow Item in arrAllRows)
			{
				// Third pass over every row: a section or subsection still not rewritten gets a
				// disabled placeholder, then rows that have a reference become enabled leaves.
				// Heading rows are already rewritten and hold no reference, so they add nothing
				// here.
				if (!Item["gcSection"].ToString().Trim().Equals("") && !htSection.Contains(Item["gcSection"].ToString()))
				{
					htSection.Add("0_" + Item["gcSection"].ToString());
					AddChildNodesToTree("0_" + Item["gcSection"].ToString(), Item["gcSection"].ToString(), null, "Sect", false);
					sSearchSection = Item["gcSection"].ToString();
					foreach(System.Data.DataRow rowval in  arrAllRows)
					{
						if (rowval["gcSection"].ToString().Equals(sSearchSection) )
						{
							rowval.BeginEdit();
							rowval["gcSection"] = "0_" + sSearchSection;
							rowval.AcceptChanges();
						}
					}
				}
						
				if (!Item["gcSubSection"].ToString().Trim().Equals(""))
				{
					if (!htSubSection.Contains(Item["gcSubSection"].ToString()))
					{
						// Placeholder example: section 0_B with subsection S2 gives id 0_0_B_S2,
						// shown as node Sub_0_0_B_S2 under Sect_0_B.
						htSubSection.Add("0_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString());
						AddChildNodesToTree("0_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString(), Item["gcSubSection"].ToString(), "Sect_" + Item["gcSection"].ToString(), "Sub", false);
						sSearchSection = Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString() ;
						foreach(System.Data.DataRow rowval in  arrAllRows)
						{
							if (sSearchSection.Equals(rowval["gcSection"].ToString() + "_" + rowval["gcSubSection"].ToString()))
							{
								rowval.BeginEdit();
								rowval["gcSubSection"] = "0_" + sSearchSection; 
								rowval.AcceptChanges();
							}
						}
					}
					if (!Item["gcReference"].ToString().Trim().Equals(""))
					{
						string sDescription3 = " ()";
						if (Item["gcDescription"].ToString().Length > 50)
							sDescription3 = " ( " + Item["gcDescription"].ToString().Substring(0,50) + " )";
						else if (Item["gcDescription"].ToString().Length > 0)
							sDescription3 = " ( " + Item["gcDescription"].ToString().Substring(0, Item["gcDescription"].ToString().Length) + " )";
						
						// The reference id starts with its own line item key, which OnSelect reads
						// back; its parent is Sub_ plus the rewritten subsection.
						AddChildNodesToTree(Item["gcContractLineItemKey"].ToString() + "_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString() + "_" + Item["gcReference"].ToString(), Item["gcReference"].ToString() + sDescription3, "Sub_" + Item["gcSubSection"].ToString(), "Ref", true);
					}
				}
				else if (!Item["gcReference"].ToString().Trim().Equals(""))
				{
					string sDescription4 = " ()";
					if (Item["gcDescription"].ToString().Length > 50)
						sDescription4 = " ( " + Item["gcDescription"].ToString().Substring(0,50) + " )";
					else if (Item["gcDescription"].ToString().Length > 0)
						sDescription4 = " ( " + Item["gcDescription"].ToString().Substring(0, Item["gcDescription"].ToString().Length) + " )";
					// A reference without a subsection hangs directly under its section node.
					AddChildNodesToTree(Item["gcContractLineItemKey"].ToString() + "_" + Item["gcSection"].ToString() + "_" + Item["gcSubSection"].ToString() + "_" + Item["gcReference"].ToString(), Item["gcReference"].ToString() + sDescription4, "Sect_" + Item["gcSection"].ToString(), "Ref", true);
				}
			}
			return oResult;
		}

		/// <summary>
		/// Node ids are NodeType_NodeID, so for every call made in LoadTree the line item key, or
		/// 0, is the second underscore-separated part. Hashtable.Add throws on a repeated id, so
		/// ids added during one search must differ.
		/// </summary>
		private Result AddChildNodesToTree(string NodeID, string DisplayName, string ParentNodeID, string NodeType, bool enabled)
		{
			Result oResult = Result.Success;

			TreeNodeWeb oTreeNode = new TreeNodeWeb(NodeType + "_" + NodeID, DisplayName);
			System.Collections.Hashtable htNodes = this.GetStateValue(SV_htNodes) as System.Collections.Hashtable;

			// Recording the node lets RemoveTreeNodes find it on the next search; the table is
			// saved back to state after each addition.
			htNodes.Add(oTreeNode.NodeId, oTreeNode);

			this.SaveStateValue(SV_htNodes, htNodes);			

			// Sect nodes become roots, while Sub and Ref nodes go under ParentNodeID; enabled
			// false only swaps the icon to pageunavail. Any other NodeType is recorded in the
			// table but gets no tree command.
			switch (NodeType)
			{
				case "Sect" :
					oTreeNode.IsInitiallyExpanded = false;
					oTreeNode.IconUrl = "page";
					oTreeNode.IsSortedByText = true;
					if (!enabled)
						oTreeNode.IconUrl = "pageunavail";
					oResult += Page.AddCommand(new CmdAddRootTreeNode("trSection", oTreeNode));
					break;
				case "Sub":
					oTreeNode.IsInitiallyExpanded = false;
					oTreeNode.IconUrl = "page";
					oTreeNode.IsSortedByText = true;
					if (!enabled)
						oTreeNode.IconUrl = "pageunavail";
					oResult += Page.AddCommand(new CmdAddTreeNode("trSection", ParentNodeID, oTreeNode, false));
					break;
				case "Ref":
					oTreeNode.IsInitiallyExpanded = false;
					// Reference nodes are marked as having no children.
					oTreeNode.MightHaveChildren = false;
					oTreeNode.IconUrl = "page";
					oTreeNode.IsSortedByText = true;
					oResult += Page.AddCommand(new CmdAddTreeNode("trSection", ParentNodeID, oTreeNode, false));
					break;
			}
			return oResult;
		}

		public Result OnSelect()
		{
			Result oResult = Result.Success;
			TreeSelectionState oTreeSelection = this.GetControlValueContaining("trSection") as TreeSelectionState;

			bool Valid = false;

			if (oTreeSelection != null) 
			{
				string sNode = oTreeSelection.ActionNodeId;
				 
				if ( sNode != null && sNode != "Root" && sNode.Length > 0)
				{
					string[] SplitArr;
					char[] charArr = new char[]{'_'};
					// Example: Ref_12_0_A_S1_R splits into Ref, 12, 0 and so on, and key 12 is
					// above 0, so it closes the view with 12. A placeholder such as Sect_0_B
					// yields 0 and shows the message instead.
					SplitArr=sNode.Split(charArr);
					
					if(SplitArr.Length > 0 && Converter.CastToInt(SplitArr[1]) > 0)
					{
						Valid = true;
						CloseModalView(true, Converter.CastToInt(SplitArr[1]));
					}
				}
			}
				
			if (!Valid)
				OpenMessageBox("A valid Contract Line Item has not been selected.");


			return oResult;

		}

		/// <summary>
		/// Queues a delete command only for root Sect nodes, while Sub and Ref entries are simply
		/// dropped. The emptied table is then saved back to state.
		/// </summary>
		public Result RemoveTreeNodes()
		{
			Result oResult = Result.Success;
			System.Collections.Hashtable htNodes = this.GetStateValue(SV_htNodes) as System.Collections.Hashtable;
			System.String[] SplitArr;
			System.Collections.IDictionaryEnumerator myEnumerator = htNodes.GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				char[] charArr = new char[]{'_'};
				System.String temp = myEnumerator.Key.ToString().Trim();

				SplitArr=temp.Split(charArr);
				if (SplitArr[0].Equals("Sect"))
				   Page.AddCommand(new CmdTreeDeleteNode("trSection", myEnumerator.Key.ToString()));
				
			}
			htNodes.Clear();
			SaveStateValue(SV_htNodes, htNodes);

			return oResult;
		}

		/// <summary>
		/// dtTree is cleared and refilled; the object array must follow LoadTree's column order:
		/// section, subsection, reference, key, description.
		/// </summary>
		private Result SearchComparison(ref System.Data.DataTable dtTree, string sSection, string sSubSection, string sReference, string sDescription)
		{
			string sContractKey;
			sContractKey = Converter.CastToString(GetStateValue("_ContractKey"));

			Result oResult = Result.Success;
			//Build collection
			IServiceContractLineItemCollection oLineItems = ServerApplication.NewComponent("Welririx.Contract.ServiceContractLineItemCollection", this.CurrentUser) as IServiceContractLineItemCollection;
						
			DBOperativeCollection wherecollection;

			// Passing 1 makes the contract key at index 0 an Equal test and every other filter a
			// Like test.
			BuildLineItemWhere(out wherecollection, sContractKey, 1, sSection, sSubSection, sReference, sDescription);
					
			oResult += oLineItems.Load(wherecollection);
			
			dtTree.Rows.Clear();
			foreach (IServiceContractLineItem Item in oLineItems)
			{
				dtTree.Rows.Add(new object[] {Item.Section, Item.Subsection, Item.Reference, Item.ContractLineItemKey, Item.Description});
			}
			return oResult;
		}

		/// <summary>
		/// objNames and sFieldValues are parallel lists, pairing each attribute with its value by
		/// index. Example: key 42 and section A with the rest blank gives ContractKey Equal 42 and
		/// Section Like A; blank values add nothing.
		/// </summary>
		private Result BuildLineItemWhere(out DBOperativeCollection oWhere,string sContractKey, int startLikeCompare, string sSection, string sSubsection, string sReference, string sDescription)
		{
			Result oResult = Result.Success;
			oWhere = new DBOperativeCollection();
			
			string sAttributeGroupType = "Contract";
			string sAttribute = "";
			string value = "";
			System.Collections.ArrayList objNames = new System.Collections.ArrayList();
			
			objNames.Add("ServiceContractLineItem.Contract.ContractKey");
			objNames.Add("ServiceContractLineItem.Section");
			objNames.Add("ServiceContractLineItem.Subsection");
			objNames.Add("ServiceContractLineItem.Reference");
			objNames.Add("ServiceContractLineItem.Description");

			System.Collections.ArrayList sFieldValues = new System.Collections.ArrayList();
			
			sFieldValues.Add(sContractKey);
			sFieldValues.Add(sSection);
			sFieldValues.Add(sSubsection);
			sFieldValues.Add(sReference);
			sFieldValues.Add(sDescription);
			int i;

			for (i=0; i < objNames.Count; i++)
				{
					value = sFieldValues[i].ToString().Trim();
				 sAttribute = objNames[i].ToString();

				if (value.Length > 0) 
				{
					if (i >= startLikeCompare)
					{
						oWhere.Add(new IDOperativeByCommonID(sAttributeGroupType, sAttribute, ComparisonOperator.Like, value));
					}
					else
					{
						oWhere.Add(new IDOperativeByCommonID(sAttributeGroupType, sAttribute, 
															 ComparisonOperator.Equal, value));
					}
				}
			}

			// Two nested groups then limit items by date: ExpireDate on or after today or null,
			// and EffectiveDate on or before today or null. Each pair is built with
			// Concatinator.OR inside and Concatinator.AND toward the rest of oWhere.
			DBOperativeCollection standardCollection = new DBOperativeCollection();
			DBOperativeCollection standardCollection1 = new DBOperativeCollection();
			System.DateTime dtToday = ServerApplication.GetDateToday();
			standardCollection.Add(new IDOperativeByCommonID("Contract",
			"ServiceContractLineItem.ExpireDate",
			ComparisonOperator.GreaterThanOrEqual,
			dtToday));
			standardCollection.Add(new IDOperativeByCommonID("Contract",
			"ServiceContractLineItem.ExpireDate",
			ComparisonOperator.IsNull));
			oWhere.Add(new IDOpNestCollection(standardCollection, Concatinator.OR, Concatinator.AND));

			standardCollection1.Add(new IDOperativeByCommonID("Contract",
			"ServiceContractLineItem.EffectiveDate",
			ComparisonOperator.LessThanOrEqual,
			dtToday));
			standardCollection1.Add(new IDOperativeByCommonID("Contract",
			"ServiceContractLineItem.EffectiveDate",
			ComparisonOperator.IsNull));
			oWhere.Add(new IDOpNestCollection(standardCollection1, Concatinator.OR, Concatinator.AND));
			
			return oResult;
		}

		/// <summary>
		/// These are state keys shared by InitView, InitialLoad, the search methods and
		/// CleanUpStateSettings; the contract key uses the literal _ContractKey instead.
		/// </summary>
		private string SV_htNodes = "SV_htNodes";
		private string SV_Section = "SV_Section";
		private string SV_Subsection = "SV_Subsection";
		private string SV_Reference = "SV_Reference";
	}
}
