/*
 * Runs a contractor search applet that can be shown modal or not, and limits every search made
 * through PerformSearch() to contacts flagged as contractors. InitView(bool) sets the modal flag.
 * SaveStateSettings writes it to page state and RetrieveStateSettings reads it back, so it
 * survives postbacks; CleanUpStateSettings removes it.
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


namespace Welririx.Contract
{
    /// <summary>
    /// Welririx implementation of ContractorPopupApplet.
    /// </summary>
    public class ContractorPopupApplet : SearchApplet
	{
        /// <summary>
        /// Defaults to false, so a plain InitView() call without a prior InitView(bool) or state
        /// restore opens the non-modal view.
        /// </summary>
        private bool m_ModalView;
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/ContractorSearch.ascx";
            }
        }
        public override Result InitView()
        {
            //still handle for modal
            if (m_ModalView)
                return base.InitView(true, true, this.PageUrl);
            else
                return base.InitView(false, true, this.PageUrl);
        }
        /// <summary>
        /// The flag is set before InitView() is called because that method reads it to choose
        /// between the modal and non-modal base call.
        /// </summary>
        public Result InitView(bool bModal)
        {
            Result result = Result.Success;

            m_ModalView = bModal;
            result = this.InitView();

            return result;
        }
        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();

            this.SaveStateValue("SV_ModalView", m_ModalView);
        }

        protected override Result RetrieveStateSettings()
        {
            Result result = Result.Success;

            base.RetrieveStateSettings();

            // The unboxing cast needs the value written by SaveStateSettings; a null entry would
            // throw here.
            m_ModalView = (bool)this.GetStateValue("SV_ModalView");

            return result;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("SV_ModalView");
        }
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            DBOperativeCollection ops = new DBOperativeCollection();
            // Only contacts whose IsContractor field equals Y are returned, and substitute is
            // passed to the base search as false.
            ops.Add(new IDOperativeByCommonID("Resources", "ContactIdentity.IsContractor", ComparisonOperator.Equals, "Y"));

            result = base.PerformSearch(ops, false);
            return result;
        }
	}
}
