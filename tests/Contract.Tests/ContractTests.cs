/*
 * Drives contract creation, lookup and deletion through a PortalClient as a user would, then reads
 * the stored ServiceContract back to check what was saved. NewClient, CreateContract and Load are
 * shared helpers that ContractViewerTests, PickerTests and RateTests also call, so changing their
 * control names or return values affects those tests too. Each test uses its own ID prefix so that
 * the ID-pattern searches match only the contracts that test made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.Core.SecurityModel;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Contract.Tests
{
    public class ContractTests
    {
        /// <summary>
        /// Gives a new client with no windows open. RateTests calls it a second time for a separate
        /// session so that its viewer stays where it is.
        /// </summary>
        internal static PortalClient NewClient()
        {
            return new PortalClient(new User("test", 10678));
        }

        /// <summary>
        /// Fills the create applet and returns the output lines of the save click. An empty
        /// effective or expire string leaves that date unset, which Load then reports as
        /// NullDefault.DateTimeDefault. On success the output is the create window closing and then
        /// the contract viewer opening, so callers carry on in that viewer.
        /// </summary>
        internal static List<string> CreateContract(PortalClient client, string id, string effective, string expire)
        {
            client.Open("Welririx.Contract.CreateContractApplet");
            client.Set("ebContractID", id);
            client.Set("ebDescription", "Contract " + id);
            client.Set("ebEffective", effective);
            client.Set("ebExpired", expire);
            return client.Click("button1");
        }

        /// <summary>
        /// Looks up by the user-facing ID, not by key. When no contract has that ID, the object
        /// still comes back, with ContractKey 0, which the delete test relies on.
        /// </summary>
        internal static ServiceContract Load(string id)
        {
            ServiceContract contract = new ServiceContract();
            contract.ContractID = id;
            contract.LoadByID();
            return contract;
        }

        /// <summary>
        /// Runs a lookup in the lookup applet that is already open. It keeps the shown lines that
        /// start with four spaces and returns field index 2 of each after splitting on '|', which
        /// the tests compare with contract IDs. effectiveOnly is sent as "True" or "False".
        /// </summary>
        private static string[] Search(PortalClient client, string id, bool effectiveOnly)
        {
            client.Set("ebContractID", id);
            client.Set("cbEffOnly", effectiveOnly.ToString());
            client.Click("button1");
            return client.Show().Split('\n').Where(l => l.StartsWith("    ")).Select(l => l.Split('|')[2].Trim()).ToArray();
        }

        [Fact]
        public void CreateContractSavesAndStartsTheViewer()
        {
            PortalClient client = NewClient();
            List<string> output = CreateContract(client, "NEW-A", "2026-01-01", "");

            ServiceContract saved = Load("NEW-A");
            Assert.True(saved.ContractKey > 1);
            Assert.Equal("Contract NEW-A", saved.ContractDescription);
            Assert.Equal(new DateTime(2026, 1, 1), saved.EffectiveDate);
            Assert.Equal("window closed: CreateContract.aspx", output[0]);
            Assert.Equal("window opened: ContractInfoViewer.aspx", output[1]);
        }

        [Fact]
        public void CreateContractRefusesAnExistingID()
        {
            PortalClient client = NewClient();
            // The first create leaves both dates empty. The default effective date checked at the
            // end therefore proves that the refused second create, with 2026-02-02, wrote nothing.
            CreateContract(client, "NEW-DUP", "", "");
            client.Close();
            List<string> output = CreateContract(client, "NEW-DUP", "2026-02-02", "");

            Assert.Equal(new[] { "validation ebContractID: A contract with this ID already exists." }, output);
            // A refused save keeps the create window open instead of moving on to the viewer.
            Assert.Equal("CreateContract.aspx", client.ActiveWindow.Name);
            Assert.Equal(NullDefault.DateTimeDefault, Load("NEW-DUP").EffectiveDate);
        }

        [Fact]
        public void FindContractsByIDAndEffectiveOnly()
        {
            PortalClient client = NewClient();
            DateTime today = DateTime.Today;
            // Dates are relative to today, so the effective-only filter splits the contracts the
            // same way on any run. FIND-NOW ends today and counts, FIND-OPEN has no dates,
            // FIND-EXPIRED ended yesterday and FIND-LATER starts tomorrow.
            CreateContract(client, "FIND-NOW", today.AddDays(-10).ToString("yyyy-MM-dd"), today.ToString("yyyy-MM-dd"));
            CreateContract(client, "FIND-OPEN", "", "");
            CreateContract(client, "FIND-EXPIRED", "", today.AddDays(-1).ToString("yyyy-MM-dd"));
            CreateContract(client, "FIND-LATER", today.AddDays(1).ToString("yyyy-MM-dd"), "");

            client.Open("Welririx.Contract.ContractLookupApplet");
            // The lowercase pattern still finds the uppercase IDs, and the expected order is the
            // order of creation.
            Assert.Equal(new[] { "FIND-NOW", "FIND-OPEN", "FIND-EXPIRED", "FIND-LATER" }, Search(client, "find-%", false));
            Assert.Equal(new[] { "FIND-NOW", "FIND-OPEN" }, Search(client, "FIND-%", true));
        }

        [Fact]
        public void DeleteAContractOrExpireItWhenACostUsesIt()
        {
            PortalClient client = NewClient();
            CreateContract(client, "DROP-FREE", "", "");
            CreateContract(client, "DROP-USED", "", "");
            int used = Load("DROP-USED").ContractKey;
            // The CRM inspection cost recorded against DROP-USED marks that contract as in use,
            // while DROP-FREE has none and can be deleted outright.
            client.Record("Welririx.CRM.ContractorInspectionCost", new Dictionary<string, string> { { "Contract.ContractKey", used.ToString() } });

            client.Open("Welririx.Contract.ContractLookupApplet");
            Search(client, "DROP-%", false);
            client.Select("gContracts", Load("DROP-FREE").ContractKey.ToString());
            // button2 asks for confirmation first and deletes only after the Yes answer.
            Assert.Equal(new[] { "message: Delete the selected contract with its line items and rates? [Yes/No]" }, client.Click("button2"));
            client.Answer("Yes");
            Assert.True(Load("DROP-FREE").ContractKey == 0);
            Assert.Single(Search(client, "DROP-%", false));

            client.Select("gContracts", used.ToString());
            // A contract with charged costs is not deleted. After Yes it is expired as of today
            // instead, and the lookup list shows that date.
            Assert.StartsWith("message: Costs have been charged", client.Click("button2")[0]);
            client.Answer("Yes");
            Assert.Equal(DateTime.Today, Load("DROP-USED").ExpireDate);
            Assert.Contains(DateTime.Today.ToString("yyyy-MM-dd"), client.Show());
        }
    }
}
