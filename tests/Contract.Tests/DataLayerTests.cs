/*
 * Exercises the contract data layer directly, without the portal: loading by ID or key, cascading
 * deletes, named transactions, the filtered rate lookup, and collection loads built from
 * DBOperative conditions. Each Add helper inserts one record and asserts that it succeeded, and
 * the other test classes reuse them to seed data. The assembly attribute stops tests in this
 * assembly from running in parallel, so tests writing to the same store run one after another.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Contract.Tests
{
    public class DataLayerTests
    {
        internal static ServiceContract AddContract(string id, DateTime effective, DateTime expire)
        {
            // Pass NullDefault.DateTimeDefault for a date left unset. The returned object carries
            // the key the add assigned, which the other helpers read.
            ServiceContract contract = new ServiceContract();
            contract.ContractID = id;
            contract.EffectiveDate = effective;
            contract.ExpireDate = expire;
            Assert.True(contract.AddServiceContract().IsSuccess);
            return contract;
        }

        internal static ServiceContractLineItem AddLineItem(ServiceContract contract, string section, string subsection, string reference)
        {
            ServiceContractLineItem item = new ServiceContractLineItem();
            // Only the key is set on the owned Contract; the contract itself is not reloaded.
            item.Contract.ContractKey = contract.ContractKey;
            item.Section = section;
            item.Subsection = subsection;
            item.Reference = reference;
            Assert.True(item.AddLineItem().IsSuccess);
            return item;
        }

        internal static ContactIdentity AddContractor(string contractorId)
        {
            ContactIdentity contact = new ContactIdentity();
            contact.ContractorId = contractorId;
            // "Y" marks the contact as a contractor, which the contractor picker filters on.
            // PickerTests hides a contact by setting it to "N".
            contact.IsContractor = "Y";
            contact.LastName = "Last " + contractorId;
            Assert.True(contact.Add().IsSuccess);
            return contact;
        }

        internal static ServiceContractRate AddRate(ServiceContractLineItem item, ContactIdentity contractor, decimal rate)
        {
            ServiceContractRate serviceRate = new ServiceContractRate();
            // The rate is linked by key to the line item's contract, the line item and the
            // contractor. The HR unit shows up in tree labels such as "20 / HR" in RateTests.
            serviceRate.Contract.ContractKey = item.Contract.ContractKey;
            serviceRate.ContractLineItem.ContractLineItemKey = item.ContractLineItemKey;
            serviceRate.ContractorContact.IdentityKey = contractor.IdentityKey;
            serviceRate.Rate = rate;
            serviceRate.UnitOfMeasure.Code = "HR";
            Assert.True(serviceRate.AddRate().IsSuccess);
            return serviceRate;
        }

        [Fact]
        public void LoadByIDFindsTheContractOrSaysNoDataFound()
        {
            ServiceContract added = AddContract("DL-FIND", new DateTime(2026, 1, 1), NullDefault.DateTimeDefault);

            ServiceContract found = new ServiceContract();
            found.ContractID = "DL-FIND";
            Result result = found.LoadByID();
            // A load that finds nothing still reports success, so callers must check
            // IsNoDataFound, as the DL-NONE case shows.
            Assert.True(result.IsSuccess && !result.IsNoDataFound);
            Assert.Equal(added.ContractKey, found.ContractKey);
            Assert.True(found.ContractKey > 1);
            Assert.Equal(new DateTime(2026, 1, 1), found.EffectiveDate);

            ServiceContract missing = new ServiceContract();
            missing.ContractID = "DL-NONE";
            result = missing.LoadByID();
            Assert.True(result.IsNoDataFound);
            Assert.True(result.IsSuccess);
        }

        [Fact]
        public void DeleteServiceContractTakesItsLineItemsAndRates()
        {
            ServiceContract contract = AddContract("DL-DEL", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            ServiceContractLineItem item = AddLineItem(contract, "A", "1", "");
            ServiceContractRate rate = AddRate(item, AddContractor("DL-C1"), 10);
            // DL-KEEP's line item shows that the delete removes only the rows of the contract it
            // was called on.
            ServiceContract other = AddContract("DL-KEEP", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            ServiceContractLineItem otherItem = AddLineItem(other, "A", "1", "");

            // The delete runs on a fresh copy loaded by key, not on the object the helper
            // returned.
            ServiceContract loaded = new ServiceContract();
            loaded.ContractKey = contract.ContractKey;
            loaded.LoadByKey();
            Assert.True(loaded.DeleteServiceContract().IsSuccess);

            Assert.True(new ServiceContract { ContractKey = contract.ContractKey }.LoadByKey().IsNoDataFound);
            Assert.True(new ServiceContractLineItem { ContractLineItemKey = item.ContractLineItemKey }.LoadByKey().IsNoDataFound);
            Assert.True(new ServiceContractRate { RateKey = rate.RateKey }.LoadByKey().IsNoDataFound);
            Assert.False(new ServiceContractLineItem { ContractLineItemKey = otherItem.ContractLineItemKey }.LoadByKey().IsNoDataFound);
        }

        [Fact]
        public void RollBackLeavesTheStoreAsItWas()
        {
            ServiceContract contract = AddContract("DL-TX", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            // The update and the later add, which goes through a different ServiceContract object,
            // both run inside T, and the rollback undoes both.
            contract.BeginTransaction("T");
            contract.ContractDescription = "changed";
            contract.UpdateServiceContract();
            ServiceContract added = AddContract("DL-TX2", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            Assert.True(contract.RollBackTransaction("T").IsSuccess);

            ServiceContract reloaded = new ServiceContract { ContractKey = contract.ContractKey };
            reloaded.LoadByKey();
            // The description goes back to the empty value it was added with.
            Assert.Equal("", reloaded.ContractDescription);
            Assert.True(new ServiceContract { ContractKey = added.ContractKey }.LoadByKey().IsNoDataFound);
            // Once T has been rolled back, committing it reports failure.
            Assert.True(contract.CommitTransaction("T").HasFailed);
        }

        [Fact]
        public void LoadByLineItemMatchesWhatIsGivenAndTakesEmptyAsAny()
        {
            ServiceContract contract = AddContract("DL-LBL", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            ServiceContractLineItem a1 = AddLineItem(contract, "A", "1", "x");
            ServiceContractLineItem b1 = AddLineItem(contract, "B", "1", "");
            ContactIdentity c1 = AddContractor("DL-LBL1");
            ContactIdentity c2 = AddContractor("DL-LBL2");
            ServiceContractRate r1 = AddRate(a1, c1, 1);
            ServiceContractRate r2 = AddRate(b1, c1, 2);
            ServiceContractRate r3 = AddRate(a1, c2, 3);
            ServiceContract other = AddContract("DL-LBL-O", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            AddRate(AddLineItem(other, "A", "1", "x"), c1, 4);

            ServiceContractRateCollection rates = new ServiceContractRateCollection();
            // The arguments are contract key, contractor ID, section, subsection and reference,
            // and an empty string matches any value. DL-LBL1 gives r1 and r2 here, but not its
            // rate on DL-LBL-O, because the contract key still applies.
            rates.LoadByLineItem(contract.ContractKey, "DL-LBL1", "", "", "");
            Assert.Equal(new[] { r1.RateKey, r2.RateKey }, Keys(rates));

            // Section A, subsection 1 and reference x with any contractor give r1 and r3.
            rates.LoadByLineItem(contract.ContractKey, "", "A", "1", "x");
            Assert.Equal(new[] { r1.RateKey, r3.RateKey }, Keys(rates));

            // DL-LBL2 only has a rate on section A, so adding section B leaves nothing: every
            // given value must match.
            rates.LoadByLineItem(contract.ContractKey, "DL-LBL2", "B", "", "");
            Assert.Empty(Keys(rates));
        }

        [Fact]
        public void CollectionLoadEvaluatesOrNestsPathsThroughCollectionsAndComponentKeys()
        {
            // The expire dates and the filter below use the same server date, so the split is the
            // same on any run.
            DateTime today = ServerApplication.GetDateToday();
            ServiceContract open = AddContract("DL-Q1", NullDefault.DateTimeDefault, NullDefault.DateTimeDefault);
            ServiceContract expired = AddContract("DL-Q2", NullDefault.DateTimeDefault, today.AddDays(-1));
            ServiceContract later = AddContract("DL-Q3", NullDefault.DateTimeDefault, today.AddDays(5));
            ContactIdentity contractor = AddContractor("DL-QC");
            AddRate(AddLineItem(later, "S", "", ""), contractor, 5);

            // The expire conditions are nested so they are joined by Or and the group by And,
            // giving ID like dl-q% And (ExpireDate is null Or ExpireDate >= today). DL-Q1, with no
            // expire date, and DL-Q3, five days ahead, match; DL-Q2 expired yesterday.
            DBOperativeCollection expire = new DBOperativeCollection();
            expire.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ExpireDate", ComparisonOperator.IsNull));
            expire.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ExpireDate", ComparisonOperator.GreaterThanEqualTo, today));
            DBOperativeCollection wheres = new DBOperativeCollection();
            wheres.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ContractID", ComparisonOperator.Like, "dl-q%"));
            wheres.Add(new IDOpNestCollection(expire, Concatinator.Or, Concatinator.And));
            ServiceContractCollection contracts = new ServiceContractCollection();
            contracts.Load(wheres);
            Assert.Equal(new[] { open.ContractKey, later.ContractKey }, Keys(contracts));

            // The path runs through the line-item and rate collections to the contractor, so only
            // contracts with some DL-QC rate remain, and only DL-Q3 has one. Load replaces the
            // earlier contents of the collection.
            wheres.Add(new IDOperativeByCommonID("Contract", "ServiceContract.ContractLineItems.ServicesRates.ContractorContact.ContractorId", ComparisonOperator.Eq, "DL-QC"));
            contracts.Load(wheres);
            Assert.Equal(new[] { later.ContractKey }, Keys(contracts));

            DBOperativeCollection byKey = new DBOperativeCollection();
            // A path ending on the Contract component is compared with that component's key. DL-Q3
            // has exactly one rate.
            byKey.Add(new IDOperativeByCommonID("Contract", "ServiceContractRate.Contract", ComparisonOperator.Eq, later.ContractKey.ToString()));
            ServiceContractRateCollection rates = new ServiceContractRateCollection();
            rates.Load(byKey);
            Assert.Equal(1, rates.Count);
        }

        /// <summary>
        /// Lists component.Key in the order the collection enumerates, so loaded sets can be
        /// compared with plain arrays given in insertion order.
        /// </summary>
        internal static int[] Keys(Core.Business.BusinessCollection collection)
        {
            System.Collections.Generic.List<int> keys = new System.Collections.Generic.List<int>();
            foreach (Core.Business.BusinessComponent component in collection)
                keys.Add(component.Key);
            return keys.ToArray();
        }
    }
}
