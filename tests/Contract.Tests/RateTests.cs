/*
 * Works the contract viewer's rates tab: the rates tree and its detail, next and previous
 * navigation, adding rates with the lookups, the refusal rules, single and bulk updates, and
 * deletes blocked by costs. AddRate fills the add-rates form for the line item that RatesTab sets
 * up and returns what the chosen button produced. Rates reads back what the store holds for the
 * contract, so each step is checked against saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Contract.Tests
{
    public class RateTests
    {
        /// <summary>A contract with line item A/1/R (rates 10 to 50) and a contractor, its viewer on the Rates tab.</summary>
        private static PortalClient RatesTab(string id, string contractor)
        {
            PortalClient client = ContractViewerTests.ContractWithLineItem(id, "A", "1", "R");
            // The contractor record is created by property name, so the add-rates form can find it
            // by ID.
            client.Record("Welririx.Resources.ContactIdentity", new Dictionary<string, string> { { "ContractorId", contractor }, { "IsContractor", "Y" }, { "LastName", "Last " + contractor } });
            client.Tab("tpContract", "tpgRates");
            return client;
        }

        private static List<string> AddRate(PortalClient client, string contractor, string rate, string qtyFrom, string qtyTo, string button, string effective = "", string expire = "")
        {
            // Empty effective and expire strings leave those dates unset. button1 saves and keeps
            // the form open, while btnSaveClose saves and closes it.
            client.Menu("trRates", "Root", "Add Rates");
            client.Set("id", contractor);
            client.Set("ebSection", "A");
            client.Set("ebSubsection", "1");
            client.Set("ebReference", "R");
            client.Set("ebRate", rate);
            client.Set("ebUOM", "HR");
            client.Set("ebQtyFrom", qtyFrom);
            client.Set("ebQtyTo", qtyTo);
            client.Set("ebRateEff", effective);
            client.Set("ebRateExp", expire);
            return client.Click(button);
        }

        private static ServiceContractRate[] Rates(string contractId)
        {
            ServiceContractRateCollection rates = new ServiceContractRateCollection();
            // The collection is filtered by setting its Contract key before a plain Load. keys[0]
            // and keys[1] rely on the rates coming back in the order they were added.
            rates.Contract = ContractTests.Load(contractId).ContractKey;
            rates.Load();
            return rates.Cast<ServiceContractRate>().ToArray();
        }

        [Fact]
        public void RatesTreeDetailAndNextPrevious()
        {
            PortalClient client = RatesTab("TREE-A", "TREE-C");
            AddRate(client, "TREE-C", "20", "0", "100", "btnSaveClose");
            int key = Rates("TREE-A")[0].RateKey;
            // TREE-B is made through a separate client so the viewer stays on TREE-A, and it gives
            // btnNext a contract to move to.
            ContractTests.CreateContract(ContractTests.NewClient(), "TREE-B", "", "");

            // Carriage returns are removed so the multi-line expectations match with plain \n.
            string tree = client.Show().Replace("\r", "");
            // Each tree level is indented two more spaces, and its ID joins the path with ¿ from
            // the node up. For example, Ref¿R¿1¿A¿TREE-C is reference R, subsection 1, section A,
            // contractor TREE-C. Rate leaves are Rates¿key, labelled as rate / unit.
            Assert.Contains("    Root \"TREE-A\" [Add Rates, Update Rates]\n      Cont¿TREE-C \"TREE-C\" [Add Rates, Update Rates]\n        Sect¿A¿TREE-C \"A\"", tree);
            Assert.Contains("            Ref¿R¿1¿A¿TREE-C \"R\" [Add Rates, Update Rates]\n              Rates¿" + key + " \"20 / HR\" [Update Rates, Delete Rates]", tree);

            client.Select("trRates", "Rates¿" + key);
            Assert.Contains("ebRate: 20", client.Show());
            Assert.Contains("ebUOM: HR", client.Show());

            // Next and previous load the other contract into the same viewer, refreshing both the
            // fields and the tree.
            client.Click("btnNext");
            Assert.Contains("ebContractID: TREE-B", client.Show());
            Assert.Contains("Root \"TREE-B\"", client.Show());
            client.Click("btnPrevious");
            Assert.Contains("ebContractID: TREE-A", client.Show());
            Assert.Contains("Rates¿" + key + " \"20 / HR\"", client.Show());
        }

        [Fact]
        public void AddARateWithTheLookUpAndThePopup()
        {
            PortalClient client = RatesTab("RATE-ADD", "RATE-C");
            client.Menu("trRates", "Root", "Add Rates");
            client.Set("id", "RATE-C");
            Resources.ContactIdentity contractor = new Resources.ContactIdentity { ContractorId = "RATE-C" };
            contractor.LoadByContractorId();
            // button2 is the contractor lookup. It hands back the identity key and fills in the
            // last name.
            Assert.Equal(new[] { "ContractorLookupApplet closed, values handed back: " + contractor.IdentityKey }, client.Click("button2"));
            Assert.Contains("lastName: Last RATE-C", client.Show());

            // button3 opens the line-item popup, where only a reference node can be chosen, so
            // picking a section node is refused.
            client.Click("button3");
            int item = ContractViewerTests.LineItems("RATE-ADD")[0].ContractLineItemKey;
            Assert.Equal(new[] { "message: A valid Contract Line Item has not been selected. [OK]" }, SelectInPopup(client, "Sect_0_A"));
            client.Answer("OK");
            // Popup node IDs follow a different scheme from the rates tree, with '_' separators
            // and the line-item key in front.
            string node = "Ref_" + item + "_0_A_0_0_A_1_R";
            Assert.Equal(new[] { "window closed: ContractLineItemPopup.aspx, values handed back: " + item }, SelectInPopup(client, node));
            Assert.Contains("ebDesc: Item A", client.Show());

            client.Set("ebRate", "20");
            // Once the popup has picked the line item, setting the rate is enough to save.
            Assert.Equal(new[] { "message: The rate has been saved. [OK]" }, client.Click("button1"));
            ServiceContractRate rate = Rates("RATE-ADD").Single();
            Assert.Equal(item, rate.ContractLineItem.ContractLineItemKey);
            Assert.Equal("RATE-C", rate.ContractorContact.ContractorId);
            Assert.Equal(20, rate.Rate);
        }

        private static List<string> SelectInPopup(PortalClient client, string node)
        {
            client.Select("trSection", node);
            return client.Click("btnSelect");
        }

        [Fact]
        public void AddRateRefusals()
        {
            PortalClient client = RatesTab("RATE-REF", "RATE-RC");
            AddRate(client, "RATE-RC", "20", "0", "100", "btnSaveClose");
            // An unknown contractor ID is refused at the id field.
            Assert.Equal(new[] { "validation id: No contractor has this ID." }, AddRate(client, "RATE-NONE", "20", "200", "300", "button1"));
            client.Close();
            // Quantities 50 to 300 overlap the first rate's 0 to 100 for the same contractor and
            // item with open dates, so the save is refused; 200 to 300 would pass.
            Assert.Equal(new[] { "validation ebQtyFrom: A rate of this contractor and line item already covers these quantities and dates." }, AddRate(client, "RATE-RC", "20", "50", "300", "button1"));
            client.Close();
            // A rate of 60 is above the line item's maximum of 50. Lowering it to 30 on the same
            // open form saves a second rate.
            Assert.Equal(new[] { "message: The rate lies outside the line item's minimum and maximum rate or its dates. [OK]" }, AddRate(client, "RATE-RC", "60", "200", "300", "button1"));
            client.Answer("OK");
            client.Set("ebRate", "30");
            Assert.Equal(new[] { "message: The rate has been saved. [OK]" }, client.Click("button1"));
            Assert.Equal(2, Rates("RATE-REF").Length);
            client.Answer("OK");
            client.Close();
            // The third rate covers 400 to 500 only during 2027. A new 400 to 500 rate effective
            // from 2026-06-01 with no expire date overlaps those dates, so it is refused and the
            // count stays at 3.
            AddRate(client, "RATE-RC", "20", "400", "500", "btnSaveClose", "2027-01-01", "2027-12-31");
            Assert.Equal(new[] { "validation ebQtyFrom: A rate of this contractor and line item already covers these quantities and dates." }, AddRate(client, "RATE-RC", "20", "400", "500", "button1", "2026-06-01"));
            Assert.Equal(3, Rates("RATE-REF").Length);
        }

        [Fact]
        public void UpdateOneRate()
        {
            PortalClient client = RatesTab("ONE-UPD", "ONE-C");
            AddRate(client, "ONE-C", "20", "0", "100", "btnSaveClose");
            int key = Rates("ONE-UPD")[0].RateKey;

            client.Menu("trRates", "Rates¿" + key, "Update Rates");
            // The update form has no save-and-close. There button1 saves, closes and relabels the
            // tree node.
            Assert.DoesNotContain("btnSaveClose", client.Show());
            client.Set("ebRate", "35");
            Assert.Equal(new[] { "window closed: ContractRates.aspx", "tree trRates: node Rates¿" + key + " is now \"35 / HR\"" }, client.Click("button1"));
            Assert.Equal(35, Rates("ONE-UPD")[0].Rate);
            Assert.Contains("ebRate: 35", client.Show());
        }

        [Fact]
        public void UpdateRatesInBulk()
        {
            PortalClient client = RatesTab("BULK-RATES", "BULK-C");
            AddRate(client, "BULK-C", "20", "0", "100", "btnSaveClose");
            AddRate(client, "BULK-C", "30", "200", "300", "btnSaveClose");
            int[] keys = Rates("BULK-RATES").Select(r => r.RateKey).ToArray();

            client.Menu("trRates", "Root", "Update Rates");
            // The bulk grid shows one line per rate, counted as lines starting with four spaces.
            Assert.Equal(2, client.Show().Split('\n').Count(l => l.StartsWith("    ")));
            // An empty result means the row update was accepted.
            Assert.Empty(client.Update("gdLineItems", keys[0].ToString(), new Dictionary<string, string> { { "gcRate", "25" }, { "gcExpire", "2030-01-01" } }));
            // A rate of 500 breaks the line item's 10 to 50 bounds, and the second rate keeps 30.
            Assert.Equal(new[] { "validation gdLineItems!gcRate: The rate lies outside the line item's minimum and maximum rate or its dates." },
                client.Update("gdLineItems", keys[1].ToString(), new Dictionary<string, string> { { "gcRate", "500" } }));
            // A minimum quantity of 50 would make the second rate cover 50 to 300, overlapping the
            // first rate's 0 to 100.
            Assert.Equal(new[] { "validation gdLineItems!gcRate: A rate of this contractor and line item already covers these quantities and dates." },
                client.Update("gdLineItems", keys[1].ToString(), new Dictionary<string, string> { { "gcMinQty", "50" } }));
            ServiceContractRate[] rates = Rates("BULK-RATES");
            Assert.Equal(new decimal[] { 25, 30 }, rates.Select(r => r.Rate));
            Assert.Equal(new DateTime(2030, 1, 1), rates[0].ExpireDate);
            // Clearing the expire cell stores the unset default date again.
            Assert.Empty(client.Update("gdLineItems", keys[0].ToString(), new Dictionary<string, string> { { "gcExpire", "" } }));
            Assert.Equal(NullDefault.DateTimeDefault, Rates("BULK-RATES")[0].ExpireDate);

            client.Delete("gdLineItems", keys[1].ToString());
            Assert.Single(Rates("BULK-RATES"));
            Assert.Equal(1, client.Show().Split('\n').Count(l => l.StartsWith("    ")));
            // After the bulk window closes, the viewer's tree shows the new label and no longer
            // shows the deleted rate.
            Assert.Equal("window closed: MultipleContractRates.aspx", client.Close()[0]);
            Assert.Contains("Rates¿" + keys[0] + " \"25 / HR\"", client.Show());
            Assert.DoesNotContain("Rates¿" + keys[1], client.Show());
        }

        [Fact]
        public void DeleteARateUnlessACostUsesIt()
        {
            PortalClient client = RatesTab("RATEDEL-DEL", "RATEDEL-C");
            AddRate(client, "RATEDEL-C", "20", "0", "100", "btnSaveClose");
            AddRate(client, "RATEDEL-C", "30", "200", "300", "btnSaveClose");
            int[] keys = Rates("RATEDEL-DEL").Select(r => r.RateKey).ToArray();
            // The recorded cost points at the first rate, which blocks deleting it from both the
            // tree menu and the bulk grid. The second rate has no cost and is deleted after
            // confirmation.
            client.Record("Welririx.WorkManagement.GroupProjectContractorCost", new Dictionary<string, string> { { "ContractRate.RateKey", keys[0].ToString() } });

            Assert.Equal(new[] { "message: This rate cannot be deleted while a cost uses it. [OK]" }, client.Menu("trRates", "Rates¿" + keys[0], "Delete Rates"));
            client.Answer("OK");
            Assert.Equal(new[] { "message: Delete this rate? [Yes/No]" }, client.Menu("trRates", "Rates¿" + keys[1], "Delete Rates"));
            client.Answer("Yes");
            Assert.Equal(new[] { keys[0] }, Rates("RATEDEL-DEL").Select(r => r.RateKey));
            Assert.DoesNotContain("Rates¿" + keys[1], client.Show());

            client.Menu("trRates", "Root", "Update Rates");
            // The bulk grid applies the same cost check and keeps the row.
            Assert.Equal(new[] { "message: This rate cannot be deleted while a cost uses it. [OK]" }, client.Delete("gdLineItems", keys[0].ToString()));
            Assert.Equal(new[] { keys[0] }, Rates("RATEDEL-DEL").Select(r => r.RateKey));
            Assert.Contains("    " + keys[0] + " | ", client.Show());
        }
    }
}
