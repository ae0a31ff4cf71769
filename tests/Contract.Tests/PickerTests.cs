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
            ServiceContract contract = ContractWithRate("JOB14-IN", "JOB14-C", NullDefault.DateTimeDefault);
            ServiceContract expired = ContractWithRate("JOB14-OUT", "JOB14-X", DateTime.Today.AddDays(-1));
            PortalClient client = ContractJobTests.NewClient();
            client.Open("Welririx.Contract.ContractServicesPopupApplet", "", "", "A", "", "", true);
            string cont = "Cont*JOB14-IN*" + contract.ContractKey;
            Assert.Contains(cont + " \"JOB14-IN\"", client.Show());
            Assert.DoesNotContain("JOB14-OUT", client.Show());

            client.Expand("trTree", cont);
            string cntr = "Cntr*JOB14-C*" + cont;
            client.Expand("trTree", cntr);
            int item = ContractViewerTests.LineItems("JOB14-IN")[0].ContractLineItemKey;
            string sect = "Sect*" + item + "*A*" + cntr;
            client.Expand("trTree", sect);
            string sub = "Sub*" + item + "*1*" + sect;
            client.Expand("trTree", sub);
            client.Select("trTree", cntr);
            Assert.Equal(new[] { "message: Select a contract line item. [OK]" }, client.Click("btnSelect"));
            client.Answer("OK");

            client.Select("trTree", "Ref*" + item + "*R*" + sub);
            Assert.Equal(new[] { "window closed: ContractServicesPopup.aspx, values handed back: " + contract.ContractKey + ", JOB14-C, " + item }, client.Click("btnSelect"));

            client.Open("Welririx.Contract.ContractServicesPopupApplet", expired.ContractKey.ToString(), "", "", "", "");
            Assert.DoesNotContain("Cont*", client.Show());
            client.Set("SearchEdit_ebContract", "");
            client.Set("SearchEdit_ebContractor", "JOB14-%");
            client.Click("btnSearch");
            Assert.Contains(cont, client.Show());
            Assert.DoesNotContain("JOB14-OUT", client.Show());
            ContactIdentity contractor = new ContactIdentity { ContractorId = "JOB14-C" };
            contractor.LoadByContractorId();
            client.Set("SearchEdit_ebContractor", "JOB14-C");
            Assert.Equal(new[] { "ContractorLookupApplet closed, values handed back: " + contractor.IdentityKey }, client.Click("btnContractor"));
            Assert.Contains("SearchEdit_ebContractor: JOB14-C", client.Show());
        }

        [Fact]
        public void PickAContractorAmongContractorsOnly()
        {
            ContactIdentity contractor = DataLayerTests.AddContractor("JOB15-C");
            contractor.City = "Oslo";
            contractor.Update();
            ContactIdentity other = DataLayerTests.AddContractor("JOB15-P");
            other.IsContractor = "N";
            other.City = "Oslo";
            other.Update();

            PortalClient client = ContractJobTests.NewClient();
            Assert.Equal(new[] { "modal window opened: ContractorSearch.ascx" }, client.Open("Welririx.Contract.ContractorPopupApplet", true));
            client.Set("contractorId", "JOB15-%");
            client.Click("btnSearch");
            string shown = client.Show();
            Assert.Contains(contractor.IdentityKey + " | JOB15-C | Last JOB15-C", shown);
            Assert.DoesNotContain("JOB15-P", shown);

            client.Select("ContractorList", contractor.IdentityKey.ToString());
            Assert.Equal(new[] { "window closed: ContractorSearch.ascx, values handed back: " + contractor.IdentityKey }, client.Click("btnSelect"));
        }
    }
}
