/*
 * Creates, edits and deletes contract rates from modal windows. The three InitView overloads fill
 * the shared rate component held in CompList and open either the single-rate page or the
 * multi-rate grid page. The fields m_ContractKey, m_IsAdd and _BulkUpdate are kept in page state
 * so that later event handlers still know the mode. Both the single-rate save handlers and the
 * grid row update go through SaveRates. SaveRates checks overlap with existing rates, the line
 * item's rate bounds and the line item's date range, then adds or updates the rate. The handlers
 * turn its error codes into messages on the page.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System.ComponentModel;
using Welririx.UI.Web.Device;
using System.Collections;
using System.Collections.Generic;
using Welririx.UI.Web.Events;
using System.Web;

namespace Welririx.Contract
{
	/// <summary>
	/// CreateContractRate
	/// </summary>
	public class CreateContractRatesApplet : ChildVisualApplet
	{


		#region Business Objects

		/// <summary>
		/// Every handler that works on the single rate fetches the shared rate component from
		/// CompList under this ID.
		/// </summary>
		protected const string m_CNTCRATE = "ContractRate";
		/// <summary>
		/// Set to true only by the add overload of InitView. In SaveRates it selects AddRate over
		/// UpdateRate, and in OnSaveRates it keeps the window open after a save.
		/// </summary>
		protected bool m_IsAdd = false;
		/// <summary>
		/// CompList ID of the collection that feeds the grid on the multi-rate page.
		/// </summary>
		protected const string BO_ContractRateCollection = "ContractRates";

		#endregion


		#region Instance Variables

		/// <summary>
		/// SaveRates does nothing unless this is greater than 1. The grid update and delete
		/// handlers ignore any rate whose contract differs from this key.
		/// </summary>
		protected int m_ContractKey = 1;
		/// <summary>
		/// Set to true only by the five-argument InitView. InitialLoad uses it to decide whether to
		/// load the grid collection.
		/// </summary>
		protected Boolean _BulkUpdate = false;

		#endregion

		#region Page State Methods

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			// Each key read here matches a key written in SaveStateSettings, so the mode chosen by
			// InitView survives until the later event handlers run.
			m_ContractKey = (int)this.GetStateValue("_ContractKey");
            m_IsAdd = (bool)this.GetStateValue("_IsAdd");
			_BulkUpdate = (bool)this.GetStateValue("_BulkUpdate");

			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			// Persists the contract key and both mode flags between requests, so handlers such as
			// OnSaveRates see the mode set when the window was opened.
			this.SaveStateValue("_ContractKey", m_ContractKey);
            this.SaveStateValue("_IsAdd", m_IsAdd);
			this.SaveStateValue("_BulkUpdate",_BulkUpdate);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			// Drops the stored values when the applet's state is cleaned up.
			this.ClearStateValue("_ContractKey");
            this.ClearStateValue("_IsAdd");
			this.ClearStateValue("_UOM");
			this.ClearStateValue("_BulkUpdate");
		}

		#endregion


		/// <summary>
		/// Method SetDefaultValues
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			try
			{
				// The base defaults run first, and then the two business components are registered
				// under the IDs that the rest of the class looks up.
				result = base.SetDefaultValues();

				if (CompList != null)
				{
					CompList.Clear();
				}

				// The rate component is created for the current user. The InitView overloads and
				// every save handler read it back through m_CNTCRATE.
				CompList.Add(NewComponent("Welririx.Contract.ServiceContractRate", Context.CurrentUser), m_CNTCRATE);
                CompList.Add(NewComponent("Welririx.Contract.ServiceContractRateCollection"),BO_ContractRateCollection);

			}
			catch (Exception ex)
			{
				// The exception is shown in an error box and not rethrown. The method returns
				// whatever result it held before the exception.
				OpenErrorBox(ex);
			}

			return result;
		}

		public Result InitView(int ContractKey, string ContractorID,string Section,string SubSection,string Reference)
		{
			Result result = Result.Success;

			// Bulk mode. Only the contractor ID and the line item's identifying strings are stored
			// on the shared rate, so that InitialLoad can later load every matching rate into the
			// grid.
			m_IsAdd = false;
			_BulkUpdate = true;
			m_ContractKey = ContractKey;

			IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
			if (oRate != null)
			{
				oRate.ContractorContact.ContractorId = ContractorID;
				oRate.ContractLineItem.Section = Section;
                oRate.ContractLineItem.Subsection = SubSection;
                oRate.ContractLineItem.Reference = Reference;

				// Holds the resource key. LoadLocalString takes it by ref, and whatever it holds
				// afterwards is passed as the window title.
				string windowTitle = "BulkUpdateTitle";
				result += LoadLocalString(ref windowTitle, windowTitle);

				result = OpenModalWindow(this.PagePath + "/MultipleContractRates.aspx", 825, 536, windowTitle);
			
			}
			return result;
		}

		/// <summary>
		/// Method InitView: this InitView() is for Add new line item 
		/// </summary>
		public Result InitView(int ContractKey, string ContractorID, string Section, string SubSection, string Reference, int iRateKey)
		{
			Result result = Result.Success;

			// Add mode. _BulkUpdate is not changed here.
			m_IsAdd = true;
			m_ContractKey = ContractKey;

			IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
			if (oRate != null)
			{
				oRate.ContractorContact.ContractorId = ContractorID;
				oRate.ContractLineItem.Section = Section;
                oRate.ContractLineItem.Subsection = SubSection;
                oRate.ContractLineItem.Reference = Reference;
                // Resolves the typed section, subsection and reference to a line item of this
                // contract. Without a match the line item key stays unset, and the key guard in
                // SaveRates then skips saving.
                result += LineItemChange();
                // A rate key above 1 loads an existing rate into the form as a starting point.
                // Because m_IsAdd is true, saving still adds a new rate rather than changing rate
                // 5 (for example).
                if (iRateKey > 1)
                {
                    oRate.RateKey = iRateKey;
                    oRate.LoadByKey();
                }

				string windowTitle = "WindowTitleAdd";
				result += LoadLocalString(ref windowTitle, windowTitle);
				result = OpenModalWindow(this.PagePath + "/ContractRates.aspx", 625, 636, windowTitle);

				// Both validation flags are combined into one PageValidationMode value for the add
				// window.
				this.PageValidationMode = PageValidationMode.TrackControlState | PageValidationMode.SkipApplets;
			}

			return result;
		}

		public Result InitView(int ContractKey, int RateKey)
		{
			Result result = Result.Success;

            // Update mode for one existing rate. The window opens only when LoadByKey found the
            // rate; otherwise the caller gets the no-data result.
            m_IsAdd = false;

			m_ContractKey = ContractKey;
			IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
			if (oRate != null)
			{
				oRate.RateKey = RateKey;
				result = oRate.LoadByKey();

				if (!result.IsNoDataFound)
				{
					string windowTitle = "WindowTitleUpdate";
					result += LoadLocalString(ref windowTitle, windowTitle);
					result = OpenModalWindow(this.PagePath + "/ContractRates.aspx", 625, 636, windowTitle);
				}
			}

			return result;
		}

		/// <summary>
		/// Method InitialLoad
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();

			// In update and bulk mode the Save-and-close button is removed. In those modes
			// OnSaveRates closes the window itself after a successful save.
			if (!m_IsAdd)
			{
				NavigationBar bar = FindControl<NavigationBar>("NavigationBar1");
				Button btnSaveClose = null;

				if (bar != null)
				{
					IEnumerator enumer = bar.Items.GetEnumerator();
					while (enumer.MoveNext())
					{
						Button b = (Button)enumer.Current;
						// The ID comparison ignores case, and items with a null ID are skipped.
						// The cast expects every bar item to be a Button.
						if ((b.ID != null) && (string.Equals(b.ID.ToUpper(), "BTNSAVECLOSE")))
						{
							btnSaveClose = b;
							break;
						}
					}

					// The match is removed only after the enumeration loop has ended.
					if (btnSaveClose != null)
					{
						bar.Items.Remove(btnSaveClose);
					}
				}

				//Populate the data for the grid
				if (_BulkUpdate)
				{
					// The grid rows come from the contract key plus the contractor and line item
					// values that the bulk InitView stored on the shared rate.
					IServiceContractRateCollection oRateColl = (IServiceContractRateCollection)CompList.GetByID(BO_ContractRateCollection);
					IServiceContractRate oRateUpdate = CompList.GetById<IServiceContractRate>(m_CNTCRATE);
					result += oRateColl.LoadByLineItem(m_ContractKey, oRateUpdate.ContractorContact.ContractorId, oRateUpdate.ContractLineItem.Section, oRateUpdate.ContractLineItem.Subsection, oRateUpdate.ContractLineItem.Reference);
				}
			}

			return result;
		}


		/// <summary>
		/// Method SaveRateForSingleRatePage: 
		/// </summary>
		protected Result SaveRateForSingleRatePage(out Boolean saved)
		{
			Result result = Result.Success;
			saved = false;

			// Page controls are validated first, then child applets, and only then does SaveRates
			// run.
			if (ValidatePageControls())
			{
				result = ValidateChildApplets();
				if (result.IsSuccess)
				{
					IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
					result = SaveRates(oRate, out saved);
					if (!saved)
					{
						// Failure codes from SaveRates are routed to where the user sees them:
						// 2044001 on the contractor ID field, 2044009 on the quantity-from box and
						// 2044010 in a message box. Any other code is returned unchanged.
						switch (result.Code)
						{ 
							case 2044001:	//Invalid Contractor ID
								// The result of showing the message replaces the failure result
								// that is returned to the caller.
								result = SetValidationMessage("id", result.Description);
								break;
							case 2044009:	//Rate exists combinations
								result = Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName("ebQtyFrom"), result.Description));
                                break;
							case 2044010:	//Rate outside the line item range
								result = OpenMessageBox(result.Description);
								break;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Method SaveRates:
		/// </summary>
		protected Result SaveRates(IServiceContractRate oRate, out Boolean saved)
		{
			// The method returns with saved false and no message when the line item key or the
			// contract key is 1 or less.
			Result result = Result.Success;
			saved = false;

			if ((oRate.ContractLineItem.ContractLineItemKey > 1) && (oRate != null) && (m_ContractKey > 1))
			{
           
				// A fresh collection, filtered by contract and by contractor identity, supplies
				// the rates to compare against.
				IServiceContractRateCollection oCRColl = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRateCollection", CurrentUser) as IServiceContractRateCollection;
				oCRColl.Contract = m_ContractKey;

				// An unknown contractor ID gives no data, which leads to the 2044001
				// InvalidContractorID result further down.
				result = oRate.ContractorContact.LoadByContractorId();
				oCRColl.ContractorContact = oRate.ContractorContact.IdentityKey;

				if (!result.IsNoDataFound)
				{
					result += oCRColl.Load();

					//Check for duplicates
					Boolean exist = false;
					if ((oCRColl != null) && (oCRColl.Count > 0))
					{
						foreach (IServiceContractRate oThisRate in oCRColl)
						{
							// Only rates on the same section, subsection and reference are
							// compared, using case-sensitive Equals. Rates with the same RateKey
							// are excluded, so an updated rate never clashes with itself.
							if (oThisRate.ContractLineItem.Section.Equals(oRate.ContractLineItem.Section) &&
								(oThisRate.ContractLineItem.Subsection.Equals(oRate.ContractLineItem.Subsection)) &&
								(oThisRate.ContractLineItem.Reference.Equals(oRate.ContractLineItem.Reference)) &&
								(oRate.RateKey != oThisRate.RateKey))
							{
								//The quantity ranges overlap unless both quantities lie below or above the existing range
								if (!((oRate.ApprovedMinimumQuantity < oThisRate.ApprovedMinimumQuantity) && (oRate.ApprovedMaximumQuantity < oThisRate.ApprovedMinimumQuantity)) &&
									!((oRate.ApprovedMinimumQuantity > oThisRate.ApprovedMaximumQuantity) && (oRate.ApprovedMaximumQuantity > oThisRate.ApprovedMaximumQuantity)))
								{
									//A rate without any dates overlaps every other rate
									if ((oThisRate.EffectiveDate.Equals(NullDefault.DateTimeDefault) && oThisRate.ExpireDate.Equals(NullDefault.DateTimeDefault)) ||
										(oRate.EffectiveDate.Equals(NullDefault.DateTimeDefault) && oRate.ExpireDate.Equals(NullDefault.DateTimeDefault)))
									{
										// DateTimeDefault marks a missing date. An undated rate on
										// either side clashes with any overlapping quantity range.
										exist = true;
										break;
									}

									//Dates entirely before the existing rate
									if ((oRate.EffectiveDate < oThisRate.EffectiveDate) && (oRate.ExpireDate < oThisRate.EffectiveDate) && !oRate.ExpireDate.Equals(NullDefault.DateTimeDefault))
									{
										// Example: the existing rate runs from day 10 to day 20,
										// and the new one from day 1 to day 5, so they do not
										// clash. A new rate with no expire date can never pass
										// this test.
										continue;
									}

									//Dates entirely after an existing rate that has an expire date
									if ((oRate.EffectiveDate > oThisRate.ExpireDate) &&
										((oRate.ExpireDate > oThisRate.ExpireDate) || oRate.ExpireDate.Equals(NullDefault.DateTimeDefault)) &&
										!oThisRate.ExpireDate.Equals(NullDefault.DateTimeDefault))
									{
										// A new rate starting on day 21 passes when its own expiry
										// is later or open. An existing rate with no expire date
										// can never be passed this way.
										continue;
									}

									exist = true;
									break;
								}
							}
						}
					}

					if (!exist)
					{
						//Check the minimumrate and maximum rate from Contractlineitem 
						//     In Contractlineitem the minimum/maximum rate is the allowable rate range
						//     and how its applied, if its 0 then it is ignore for that condition
                        if ((oRate.Rate >= oRate.ContractLineItem.MinimumRate || oRate.ContractLineItem.MinimumRate == 0) &&
							(oRate.Rate <= oRate.ContractLineItem.MaximumRate || oRate.ContractLineItem.MaximumRate == 0))
						{
							//Check the select effectivedate and expiredate are between this date range
							if (((oRate.EffectiveDate >= oRate.ContractLineItem.EffectiveDate) || oRate.ContractLineItem.EffectiveDate.Equals(NullDefault.DateTimeDefault) || oRate.EffectiveDate.Equals(NullDefault.DateTimeDefault)) &&
								((oRate.ExpireDate <= oRate.ContractLineItem.ExpireDate) || oRate.ContractLineItem.ExpireDate.Equals(NullDefault.DateTimeDefault) || oRate.ExpireDate.Equals(NullDefault.DateTimeDefault)))
							{
								//Everything is valid
								if (m_IsAdd)
								{
									oRate.Contract.ContractKey = m_ContractKey;
									// RateKey is reset to 0 after the add, so saving the same
									// values again in the still-open window compares against the
									// rate just added and yields 2044009.
									result += oRate.AddRate();
                                    oRate.RateKey = 0;
								}
								else
								{
									result += oRate.UpdateRate();
								}

								// saved depends on the accumulated result, so a failure carried
								// from the contractor lookup or the collection load also blocks
								// it.
								if (result.IsSuccess)
								{
									saved = true;
								}
							}
							else
							{
								//Validation
								string sMessage = "InvalidLineItemRate";
								// The rate-bounds branch and the date-range branch both report
								// 2044010 with the InvalidLineItemRate text.
								result += LoadLocalString(ref sMessage, sMessage);
								result += new Result(2044010L, ResultSeverity.Exception, sMessage);
							}
						}
						else
						{
							//Validation
							string sMessage = "InvalidLineItemRate";
							result += LoadLocalString(ref sMessage, sMessage);
							result += new Result(2044010L, ResultSeverity.Exception, sMessage);
						}
					}
					else
					{
						// display the rate exit combination status
						string sMessage = "RateExists";
						result += LoadLocalString(ref sMessage, sMessage);
						// 2044009 is the overlap result that the callers show next to the quantity
						// or rate field.
						result += new Result(2044009L, ResultSeverity.Exception, sMessage);
					}
				}
				else
				{
					string sMessage = "InvalidContractorID";
                    // This overload returns the localized text instead of taking it by ref.
                    sMessage = LoadLocalString(sMessage);
					result += new Result(2044001L, ResultSeverity.Exception, sMessage);
				}
				
			}
			
			return result;
		}

		public Result OnSaveRates()
		{
            Result result = Result.Success;
			Boolean saved = false;
			result += SaveRateForSingleRatePage(out saved);
			// In add mode a success message is shown and IsClean is set, so the window stays open
			// for the next rate. In update mode the window closes.
			if (saved)
			{
				if (m_IsAdd)
				{
					string sSaved = LoadLocalString("SavedRate");
					result += OpenMessageBox(sSaved, CmdShowMessageBox.MessageBoxType.Information);
                    // Reset applet and allow subsequent update without close
                    IsClean = true;
				}
				else
				{
					//Close the modal window
					result += CloseModalView();
				}
			}

			return result;
		}

		public Result OnSaveAndCloseRates()
		{
			Result result = Result.Success;
			Boolean saved = false;
			result += SaveRateForSingleRatePage(out saved);
			// This handler closes the window after any successful save, whatever the mode.
			if (saved)
			{
				//Close the modal window
				result += CloseModalView();
			}

			return result;
		}

		public Result OnUpdateLineItemRates()
		{
			Result result = Result.Success;

			//Only a single updated row is handled
			GridState gsRates = (GridState)GetControlValueContaining("gdLineItems");
			// Only a grid edit with exactly one updated row is processed. The row's gcKey cell
			// gives the rate to reload.
			if ((gsRates != null) && (gsRates.UpdatedRows.Count == 1))
			{
				//Load the rate with the returned results.
				IServiceContractRate oThisRate = NewComponent<IServiceContractRate>();
				oThisRate.RateKey = Converter.CastToInt(gsRates.UpdatedRows[0].Cells["gcKey"].Value);
				result += oThisRate.LoadByKey();

				//Only rates of the current contract are updated
				if (!oThisRate.Contract.ContractKey.Equals(m_ContractKey))
				{
					// A rate belonging to another contract is left untouched, and the load result
					// is returned.
					return result;
				}

				//Set the results to the oRate
				decimal dRate = Converter.ConvertToDecimal(gsRates.UpdatedRows[0].Cells["gcRate"].Value);
				// An empty or whitespace cell becomes DateTimeDefault, meaning no date. Otherwise
				// DateTime.Parse reads the text and throws if it cannot parse it.
				DateTime dtExpire = String.IsNullOrWhiteSpace(Convert.ToString(gsRates.UpdatedRows[0].Cells["gcExpire"].Value)) ? NullDefault.DateTimeDefault : DateTime.Parse((gsRates.UpdatedRows[0].Cells["gcExpire"].Value).ToString());
				DateTime dtEffective = String.IsNullOrWhiteSpace(Convert.ToString(gsRates.UpdatedRows[0].Cells["gcEffective"].Value)) ? NullDefault.DateTimeDefault : DateTime.Parse((gsRates.UpdatedRows[0].Cells["gcEffective"].Value).ToString());
				double dbMinQty = Converter.CastToDouble(gsRates.UpdatedRows[0].Cells["gcMinQty"].Value);
				double dbMaxQty = Converter.CastToDouble(gsRates.UpdatedRows[0].Cells["gcMaxQty"].Value);
				decimal dMinCost = Converter.ConvertToDecimal(gsRates.UpdatedRows[0].Cells["gcMinTotalCost"].Value);
				decimal dMaxCost = Converter.ConvertToDecimal(gsRates.UpdatedRows[0].Cells["gcMaxTotalCost"].Value);
				string strUOM = Converter.CastToString(gsRates.UpdatedRows[0].Cells["gcUOM"].Value);

				oThisRate.Rate = dRate;
				oThisRate.ExpireDate = dtExpire;
				oThisRate.EffectiveDate = dtEffective;
				oThisRate.ApprovedMinimumQuantity = dbMinQty;
				oThisRate.ApprovedMaximumQuantity = dbMaxQty;
				oThisRate.ApprovedMinimumCost = dMinCost;
				oThisRate.ApprovedMaximumCost = dMaxCost;
				oThisRate.UnitOfMeasure.Code = strUOM;

				//Make the updates
				Boolean saved = false;
				// The edited rate goes through the same checks as the single-rate page. In bulk
				// mode m_IsAdd is false, so the rate is updated.
				result = SaveRates(oThisRate, out saved);
				if (!saved)
				{
					//Display the error based on the error code from SaveRates
					switch (result.Code)
					{ 
						case 2044009:
							result = SetValidationMessage("gdLineItems!gcRate",result.Description);
							break;
						case 2044010:
							result = SetValidationMessage("gdLineItems!gcRate",result.Description);
							break;
						case 2044007:
							result = SetValidationMessage("gdLineItems!gcUOM",result.Description);
							break;
					}
				}
				else if (result.IsSuccess)
				{
					//if no errors then reload all the rates and update the tableview.
					IServiceContractRateCollection oRateColl = (IServiceContractRateCollection)CompList.GetByID(BO_ContractRateCollection);
					IServiceContractRate oRateUpdate = CompList.GetById<IServiceContractRate>(m_CNTCRATE);
					// After a save the collection is reloaded with the same line item filter used
					// in InitialLoad, so the grid shows the stored values. Only then are the edits
					// accepted and the grid refreshed.
					result += oRateColl.LoadByLineItem(m_ContractKey, oRateUpdate.ContractorContact.ContractorId, oRateUpdate.ContractLineItem.Section, oRateUpdate.ContractLineItem.Subsection, oRateUpdate.ContractLineItem.Reference);
					
					result += gsRates.AcceptEdits();
					result += gsRates.Refresh(true);
				}
			}

			return result;
		}

    public Result OnDeleteLineItemRate()
		{
			Result result = Result.Success;

            GridState gsDR = (GridState)GetControlValueContaining("gdLineItems");

			if (gsDR != null)
			{
				// A delete is processed only when exactly one key was deleted. The rate must load
				// and belong to this contract before Delete is called.
				if ((gsDR.DeletedKeys.Count == 1))
				{
					//Load the rate with the returned results.
					IServiceContractRate oDelRate = NewComponent<IServiceContractRate>();
					oDelRate.RateKey = Converter.CastToInt(gsDR.DeletedKeys[0]);
					result += oDelRate.LoadByKey();

					if (result.IsSuccess && !result.IsNoDataFound && oDelRate.Contract.ContractKey.Equals(m_ContractKey))
					{
						result = oDelRate.Delete();
						if (result.HasFailed)
						{
							// For failure code 2044011 the message is shown and the grid is
							// refreshed. Other failures are returned as they are.
							if (result.Code == 2044011)
							{
								result = OpenMessageBox(result.Description);
                                result += gsDR.Refresh(true);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Method SearchContractor
		/// Called when the search button is linked.  This opens the Contractor Lookup Applet.
		/// </summary>
		public Result SearchContractor()
		{
			Result result = Result.Success;

			// The typed contractor ID seeds the lookup applet, and ChangedContractorId receives
			// its choice.
			String sContractorID = (String)GetControlValContaining("id");

			result = CallChildApplet("Welririx.Resources.ContractorLookupApplet", new Welririx.UI.Web.Events.EventDelegate(this.ChangedContractorId), sContractorID);

			return result;
		}

		/// <summary>
		/// Method ChangedContractorId
		/// Sets the ContractorID to IServiceContractRate Object
		/// </summary>
		public Result ChangedContractorId(params Object[] val)
		{
			Result result = Result.Success;

			// val[0] is a contact identity key. A value of -1 is treated as no selection and
			// leaves the rate unchanged.
			int iContactKey = (int)val[0];
			if (iContactKey != -1)
			{
				//Get the info based on the contactidentitykey
				Welririx.Resources.IContactIdentity oIdentity = (Welririx.Resources.IContactIdentity)this.NewComponent("Welririx.Resources.ContactIdentity");
				oIdentity.IdentityKey = iContactKey;
				oIdentity.LoadByKey();

				//Check the ContractorID with the database for rates if exist
				IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
				if (oRate != null)
				{
					oRate.ContractorContact.ContractorId = oIdentity.ContractorId;
					oRate.ContractorContact.LoadByContractorId();
				}
			}

			return result;
		}

		public Result OnPopupLineItem()
		{
			Result result = Result.Success;

			String sSection = "";
			String sSubsection = "";
			String sReference = "";
			if (GetControlValue(GetDecoratedName("ebSection")).ToString().Trim() != null)
			{
				sSection = (GetControlValue(GetDecoratedName("ebSection"))).ToString().Trim();
			}
			if (GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim() != null)
			{
				sSubsection = (GetControlValue(GetDecoratedName("ebSubsection"))).ToString().Trim();
			}
			if (GetControlValue(GetDecoratedName("ebReference")).ToString().Trim() != null)
			{
				sReference= (GetControlValue(GetDecoratedName("ebReference"))).ToString().Trim();
			}

			// The trimmed section, subsection and reference, together with the contract key, are
			// passed to the popup, and ReturnFromLineItemPopup receives its choice.
			result=CallChildApplet("Welririx.Contract.ContractLineItemPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromLineItemPopup), m_ContractKey, sSection, sSubsection, sReference);

			return result;
		}

		public Result ReturnFromLineItemPopup(params Object[] keys)
		{
			Result result = Result.Success;

			// keys[0] is the chosen line item key. An empty array leaves the rate untouched.
			if (keys.Length > 0)
			{
				IServiceContractRate oRate = (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
				if (oRate != null)
				{
					int iContLineItemKey = Converter.CastToInt(keys[0]);

					oRate.ContractLineItem.ContractLineItemKey = iContLineItemKey;
					oRate.ContractLineItem.LoadByKey();
				}
			}
			return result;
		}

		public Result LineItemChange()
		{
			Result result = Result.Success;

			IServiceContractRate oRate= (IServiceContractRate)CompList.GetByID(m_CNTCRATE);
			// Every line item is loaded and scanned here, and the contract is matched inside the
			// loop.
			IServiceContractLineItemCollection iLineItemColl = ServerApplication.NewComponent("Welririx.Contract.ServiceContractLineItemCollection", CurrentUser) as IServiceContractLineItemCollection;
			iLineItemColl.Load();
			Boolean bClear=true;

			// The typed values are saved first because the Clear call below would wipe them.
			String sSection = oRate.ContractLineItem.Section;
			String sSubsection=oRate.ContractLineItem.Subsection;
			String sReference=oRate.ContractLineItem.Reference;

			foreach (IServiceContractLineItem iLineItem in iLineItemColl)
			{
				// Matching trims and ignores case, so " A1 " matches "a1". The first match
				// supplies the key, and the full line item is then loaded.
				if (iLineItem.Contract.ContractKey.Equals(m_ContractKey) &&
					(string.Equals(iLineItem.Section.Trim().ToLower(),oRate.ContractLineItem.Section.Trim().ToLower())) &&
					(string.Equals(iLineItem.Subsection.Trim().ToLower(), oRate.ContractLineItem.Subsection.Trim().ToLower())) &&
					(string.Equals(iLineItem.Reference.Trim().ToLower(),oRate.ContractLineItem.Reference.Trim().ToLower())))
				{
					oRate.ContractLineItem.ContractLineItemKey = iLineItem.ContractLineItemKey;
					oRate.ContractLineItem.LoadByKey();

					bClear = false;
					break;
				}
			}

			if (bClear)
			{
				// With no match, the line item is cleared but the typed strings are put back, so
				// the form keeps what the user entered.
				oRate.ContractLineItem.Clear();
				oRate.ContractLineItem.Section = sSection;
				oRate.ContractLineItem.Subsection = sSubsection;
				oRate.ContractLineItem.Reference = sReference;
			}

			return result;
		}

	}
}
