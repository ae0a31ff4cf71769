/*
 * Covers the viewer that opens after a contract is created: editing the contract, duplicating it,
 * and adding, editing, validating and deleting its line items. The first helper leaves the client
 * inside that viewer, and LineItems reads back what the store holds, so each UI step is checked
 * against saved data. Rates needed by the duplicate and delete cases are added directly through
 * the DataLayerTests helpers rather than through the rates tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Contract.Tests
{
    public class ContractViewerTests
    {
        /// <summary>A contract made as a user makes it: created, then a line item added in the viewer that opens.</summary>
        internal static PortalClient ContractWithLineItem(string id, string section, string subsection, string reference)
        {
            PortalClient client = ContractTests.NewClient();
            ContractTests.CreateContract(client, id, "", "");
            // The create click leaves the new contract's viewer open, so btnAddLineItem acts on
            // that contract. The minimum and maximum rates of 10 and 50 are the bounds RateTests
            // later runs into.
            client.Click("btnAddLineItem");
            client.Set("ebSection", section);
            client.Set("ebSubSection", subsection);
            client.Set("ebReference", reference);
            client.Set("ebDescription", "Item " + section);
            client.Set("ebMinRate", "10");
            client.Set("ebMaxRate", "50");
            // Saving and closing returns the client to the viewer for the caller.
            client.Click("btnSaveClose");
            return client;
        }

        internal static ServiceContractLineItem[] LineItems(string contractId)
        {
            // The contract is reloaded on each call, so the array reflects the store after the
            // latest UI action. The tests index the items in the order they were added.
            return ContractTests.Load(contractId).ContractLineItems.Cast<ServiceContractLineItem>().ToArray();
        }

        [Fact]
        public void ViewAndUpdateAContract()
        {
            PortalClient client = ContractWithLineItem("VIEW-A", "A", "", "");
            Assert.Contains("*tpgLineItems*", client.Show());
            // Grid rows are matched by their '|'-separated text, with the empty subsection and
            // reference showing as blank fields.
            Assert.Contains(" | A |  |  | Item A |", client.Show());

            // Comments sit on a separate tab page, which must be selected before ebComments can be
            // set.
            client.Tab("tpContract", "tpgComments");
            client.Set("ebComments", "Renewed yearly");
            client.Set("ebDescription", "Updated");
            // btnSave saves and closes the viewer in one step, so the changes are checked in the
            // store rather than on screen.
            Assert.Equal(new[] { "window closed: ContractInfoViewer.aspx" }, client.Click("btnSave"));

            ServiceContract saved = ContractTests.Load("VIEW-A");
            Assert.Equal("Renewed yearly", saved.Comments);
            Assert.Equal("Updated", saved.ContractDescription);
        }

        [Fact]
        public void DuplicateAContractWithRatesOrNothing()
        {
            PortalClient client = ContractWithLineItem("DUP-SRC", "A", "1", "");
            ServiceContractLineItem item = LineItems("DUP-SRC")[0];
            // This gives the source line item a rate for the Rates option to copy.
            DataLayerTests.AddRate(item, DataLayerTests.AddContractor("DUP-C"), 20);

            client.Click("btnDuplicate");
            // Trying the source's own ID first shows that the duplicate dialog applies the same
            // unique-ID check as contract creation.
            client.Set("ebContractID", "DUP-SRC");
            Assert.Equal(new[] { "validation ebContractID: A contract with this ID already exists." }, client.Click("button1"));
            client.Set("ebContractID", "DUP-RATES");
            // The second duplicate below leaves rbaOptions unset and gets the contract alone, with
            // no line items but the source's description.
            client.Set("rbaOptions", "Rates");
            Assert.Equal(new[] { "message: The contract has been duplicated. [OK]", "window closed: DuplicateContract.aspx" }, client.Click("button1"));

            ServiceContractLineItem copy = LineItems("DUP-RATES").Single();
            // The copied line item and rate are new records tied to the new contract. They keep
            // the subsection, the rate value and the contractor.
            Assert.NotEqual(item.ContractLineItemKey, copy.ContractLineItemKey);
            Assert.Equal("1", copy.Subsection);
            ServiceContractRate rate = copy.ServicesRates.Cast<ServiceContractRate>().Single();
            Assert.Equal(20, rate.Rate);
            Assert.Equal(copy.Contract.ContractKey, rate.Contract.ContractKey);
            Assert.Equal("DUP-C", rate.ContractorContact.ContractorId);

            // The confirmation must be answered before the viewer takes the next click.
            client.Answer("OK");
            client.Click("btnDuplicate");
            client.Set("ebContractID", "DUP-NONE");
            client.Click("button1");
            Assert.Empty(LineItems("DUP-NONE"));
            Assert.Equal("Contract DUP-SRC", ContractTests.Load("DUP-NONE").ContractDescription);
        }

        [Fact]
        public void AddAndUpdateLineItems()
        {
            PortalClient client = ContractWithLineItem("LINE-ADD", "A", "", "");
            client.Click("btnAddLineItem");
            client.Set("ebSection", "B");
            // button1 saves but keeps the line-item window open behind a confirmation. Closing is
            // a separate step, after which the grid shows B.
            Assert.Equal(new[] { "message: The line item has been saved. [OK]" }, client.Click("button1"));
            client.Answer("OK");
            Assert.Equal(new[] { "window closed: ContractLineItem.aspx" }, client.Close());
            Assert.Contains(" | B |  |  |", client.Show());
            client.Click("btnAddLineItem");
            client.Set("ebSection", "C");
            Assert.Equal(new[] { "window closed: ContractLineItem.aspx" }, client.Click("btnSaveClose"));
            Assert.Equal(new[] { "A", "B", "C" }, LineItems("LINE-ADD").Select(i => i.Section));

            int key = LineItems("LINE-ADD")[1].ContractLineItemKey;
            // Editing an existing item opens the same window without save-and-close, and there
            // button1 both saves and closes.
            client.Edit("gdLineItems", key.ToString());
            Assert.DoesNotContain("btnSaveClose", client.Show());
            client.Set("ebDescription", "Edging");
            Assert.Equal(new[] { "window closed: ContractLineItem.aspx" }, client.Click("button1"));
            Assert.Equal("Edging", LineItems("LINE-ADD")[1].Description);
            // Grid rows begin with the line-item key, so the row is matched by key and the new
            // description.
            Assert.Contains(key + " | B |  |  | Edging |", client.Show());
        }

        [Fact]
        public void LineItemRulesRefuseTheSave()
        {
            PortalClient client = ContractWithLineItem("LINE-RULES", "A", "", "");
            client.Click("btnAddLineItem");
            client.Set("ebSection", "B");
            client.Set("ebMinRate", "60");
            client.Set("ebMaxRate", "50");
            // Each save reports a single failure. Once the minimum is lowered to 5, the next rule,
            // on the reference, shows.
            Assert.Equal(new[] { "validation ebMinRate: The minimum rate may not exceed the maximum rate." }, client.Click("btnSaveClose"));
            client.Set("ebMinRate", "5");
            client.Set("ebReference", "R");
            // This rule comes as a message box rather than a field validation, but it still blocks
            // the save.
            Assert.Equal(new[] { "message: A subsection must be given where a reference is given. [OK]" }, client.Click("btnSaveClose"));
            client.Set("ebMaxRate", "x");
            // A value that cannot be read as a number is refused at its own field.
            Assert.Equal(new[] { "validation ebMaxRate: 'x' is not a valid value" }, client.Click("btnSaveClose"));
            // None of the three attempts stored B, so only A from the helper remains.
            Assert.Single(LineItems("LINE-RULES"));
        }

        [Fact]
        public void DeleteALineItemUnlessARateUsesIt()
        {
            PortalClient client = ContractWithLineItem("LINEDEL-DEL", "A", "", "");
            client.Click("btnAddLineItem");
            client.Set("ebSection", "B");
            client.Click("btnSaveClose");
            ServiceContractLineItem[] items = LineItems("LINEDEL-DEL");
            // Only item A gets a rate. A is therefore refused, while B is deleted at once with no
            // prompt, as its empty output shows.
            DataLayerTests.AddRate(items[0], DataLayerTests.AddContractor("LINEDEL-C"), 20);

            Assert.Equal(new[] { "message: This line item cannot be deleted while rates use it. [OK]" }, client.Delete("gdLineItems", items[0].ContractLineItemKey.ToString()));
            Assert.Contains(items[0].ContractLineItemKey + " | A |", client.Show());
            Assert.Empty(client.Delete("gdLineItems", items[1].ContractLineItemKey.ToString()));
            Assert.Single(LineItems("LINEDEL-DEL"));
            Assert.DoesNotContain(items[1].ContractLineItemKey + " | B |", client.Show());
        }
    }
}
