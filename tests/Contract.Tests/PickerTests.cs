/*
 * Covers two pickers. One is the contract-services tree, from which a contract, contractor and
 * line item are chosen; the other is the contractor search, which lists only contacts marked as
 * contractors. Data is seeded through DataLayerTests, and the tree is walked by building each node
 * ID from its parent's, so the test breaks if the applet nests its node IDs differently.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Resources;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Contract.Tests
{
    public class PickerTests
    {
        /// <summary>
        /// The expire date is set by a later update because AddRate does not set one.
        /// </summary>
        private static ServiceContract ContractWithRate(string id, string contractor, DateTime rateExpire)
        {
            ServiceContract contract = DataLayerTests.AddContract(id, NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            ServiceContractLineItem item = DataLayerTests.AddLineItem(contract, "A", "1", "R");
            ServiceContractRate rate = DataLayerTests.AddRate(item, DataLayerTests.AddContractor(contractor), 10);
            rate.ExpireDate = rateExpire;
            rate.UpdateRate();
            return contract;
        }

        [Fact]
        public void PickContractServicesForAWorkOrder()
        {
            ServiceContract contract = ContractWithRate("PICK-IN", "PICK-C", NullDefault.DateTimeDefault);
            // PICK-OUT's only rate expired yesterday, so its contract stays out of the tree.
            ServiceContract expired = ContractWithRate("PICK-OUT", "PICK-X", DateTime.Today.AddDays(-1));
            PortalClient client = ContractTests.NewClient();
            client.Open("Welririx.Contract.ContractServicesPopupApplet", "", "", "A", "", "", true);
            // Node IDs are kind*value*parent ID, so every level repeats the whole path above it.
            // For example, the contractor node is Cntr*PICK-C*Cont*PICK-IN*key, and the section
            // and subsection nodes also carry the line-item key.
            string cont = "Cont*PICK-IN*" + contract.ContractKey;
            Assert.Contains(cont + " \"PICK-IN\"", client.Show());
            Assert.DoesNotContain("PICK-OUT", client.Show());

            client.Expand("trTree", cont);
            string cntr = "Cntr*PICK-C*" + cont;
            client.Expand("trTree", cntr);
            int item = ContractViewerTests.LineItems("PICK-IN")[0].ContractLineItemKey;
            string sect = "Sect*" + item + "*A*" + cntr;
            client.Expand("trTree", sect);
            string sub = "Sub*" + item + "*1*" + sect;
            client.Expand("trTree", sub);
            // A contractor node cannot be picked; only a reference node below a line item can.
            client.Select("trTree", cntr);
            Assert.Equal(new[] { "message: Select a contract line item. [OK]" }, client.Click("btnSelect"));
            client.Answer("OK");

            client.Select("trTree", "Ref*" + item + "*R*" + sub);
            // The values handed back are the contract key, the contractor ID and the line-item
            // key.
            Assert.Equal(new[] { "window closed: ContractServicesPopup.aspx, values handed back: " + contract.ContractKey + ", PICK-C, " + item }, client.Click("btnSelect"));

            // Opened with the expired contract's key, the tree shows no contract node at all.
            client.Open("Welririx.Contract.ContractServicesPopupApplet", expired.ContractKey.ToString(), "", "", "", "");
            Assert.DoesNotContain("Cont*", client.Show());
            // A search by contractor pattern brings PICK-IN back, while PICK-OUT stays hidden by
            // its expired rate.
            client.Set("SearchEdit_ebContract", "");
            client.Set("SearchEdit_ebContractor", "PICK-%");
            client.Click("btnSearch");
            Assert.Contains(cont, client.Show());
            Assert.DoesNotContain("PICK-OUT", client.Show());
            ContactIdentity contractor = new ContactIdentity { ContractorId = "PICK-C" };
            contractor.LoadByContractorId();
            client.Set("SearchEdit_ebContractor", "PICK-C");
            // The contractor lookup hands back the identity key, and the field then shows the
            // contractor ID.
            Assert.Equal(new[] { "ContractorLookupApplet closed, values handed back: " + contractor.IdentityKey }, client.Click("btnContractor"));
            Assert.Contains("SearchEdit_ebContractor: PICK-C", client.Show());
        }

        [Fact]
        public void PickAContractorAmongContractorsOnly()
        {
            ContactIdentity contractor = DataLayerTests.AddContractor("CNTR-C");
            contractor.City = "Oslo";
            contractor.Update();
            ContactIdentity other = DataLayerTests.AddContractor("CNTR-P");
            // CNTR-P matches the ID pattern and has the same city, so only the contractor flag
            // keeps it out of the results.
            other.IsContractor = "N";
            other.City = "Oslo";
            other.Update();

            PortalClient client = ContractTests.NewClient();
            Assert.Equal(new[] { "modal window opened: ContractorSearch.ascx" }, client.Open("Welririx.Contract.ContractorPopupApplet", true));
            client.Set("contractorId", "CNTR-%");
            client.Click("btnSearch");
            string shown = client.Show();
            Assert.Contains(contractor.IdentityKey + " | CNTR-C | Last CNTR-C", shown);
            Assert.DoesNotContain("CNTR-P", shown);

            client.Select("ContractorList", contractor.IdentityKey.ToString());
            Assert.Equal(new[] { "window closed: ContractorSearch.ascx, values handed back: " + contractor.IdentityKey }, client.Click("btnSelect"));
        }
    }
}
