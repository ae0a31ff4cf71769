/*
 * Keeps a contract rate, with its amount, unit code, date range and approved quantity and cost
 * bounds, linked read-only to a contract, a line item and a contractor contact. Adding and
 * updating pass straight to the base class. Deleting first loads every contractor, group-project
 * and inspection cost, and refuses if any of them points at this rate's key. The collection
 * filters rates in two ways: Accepts checks the contract and contractor keys set on it, and
 * LoadByLineItem builds equality filters from a contract key and up to four optional text values.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.Contract
{
    public interface IServiceContractRate : IBusinessComponent
    {
        int RateKey { get; set; }
        IServiceContract Contract { get; }
        IServiceContractLineItem ContractLineItem { get; }
        IContactIdentity ContractorContact { get; }
        decimal Rate { get; set; }
        UnitOfMeasure UnitOfMeasure { get; }
        DateTime EffectiveDate { get; set; }
        DateTime ExpireDate { get; set; }
        double ApprovedMinimumQuantity { get; set; }
        double ApprovedMaximumQuantity { get; set; }
        decimal ApprovedMinimumCost { get; set; }
        decimal ApprovedMaximumCost { get; set; }
        Result AddRate();
        Result UpdateRate();
    }

    public interface IServiceContractRateCollection : IBusinessCollection
    {
        int Contract { get; set; }
        int ContractorContact { get; set; }
        Result LoadByLineItem(int contractKey, string contractorId, string section, string subsection, string reference);
    }

    public class UnitOfMeasure
    {
        public string Code { get; set; }
    }

    public class ServiceContractRate : BusinessComponent, IServiceContractRate
    {
        public ServiceContractRate()
        {
            // Resets the new rate through the base class's Clear before any caller sets values.
            Clear();
        }

        protected override string KeyName
        {
            // The text matches the RateKey property's name, so rename both together.
            get { return "RateKey"; }
        }

        public int RateKey { get; set; }

        public IServiceContract Contract
        {
            get { return Reference<ServiceContract>("Contract"); }
        }

        public IServiceContractLineItem ContractLineItem
        {
            get { return Reference<ServiceContractLineItem>("ContractLineItem"); }
        }

        public IContactIdentity ContractorContact
        {
            get { return Reference<ContactIdentity>("ContractorContact"); }
        }

        public decimal Rate { get; set; }

        public UnitOfMeasure UnitOfMeasure
        {
            get { return Owned<UnitOfMeasure>("UnitOfMeasure"); }
        }

        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public double ApprovedMinimumQuantity { get; set; }
        public double ApprovedMaximumQuantity { get; set; }
        public decimal ApprovedMinimumCost { get; set; }
        public decimal ApprovedMaximumCost { get; set; }

        public Result AddRate()
        {
            return Add();
        }

        public Result UpdateRate()
        {
            return Update();
        }

        public override Result Delete()
        {
            // All three cost collections are loaded in full, with no filter, because each kind of
            // cost can point at a rate, and the check below scans every loaded item.
            ContractorCostCollection costs = new ContractorCostCollection();
            GroupProjectContractorCostCollection gpCosts = new GroupProjectContractorCostCollection();
            ContractorInspectionCostCollection insCosts = new ContractorInspectionCostCollection();
            Result result = costs.Load();
            result += gpCosts.Load();
            result += insCosts.Load();
            // A failed load of any of the three stops here and returns the combined result, so the
            // rate is kept when the check cannot be made.
            if (result.HasFailed)
                return result;
            // Example: with RateKey 7, a single inspection cost whose ContractRate.RateKey is 7
            // makes this true, so the exception result comes back and base.Delete never runs.
            if (costs.Cast<IContractorCost>().Any(c => c.ContractRate.RateKey == RateKey)
                || gpCosts.Cast<IGroupProjectContractorCost>().Any(c => c.ContractRate.RateKey == RateKey)
                || insCosts.Cast<IContractorInspectionCost>().Any(c => c.ContractRate.RateKey == RateKey))
                return new Result(2044011L, ResultSeverity.Exception, "This rate cannot be deleted while a cost uses it.");
            return base.Delete();
        }
    }

    public class ServiceContractRateCollection : BusinessCollection<ServiceContractRate>, IServiceContractRateCollection
    {
        public int Contract { get; set; }
        public int ContractorContact { get; set; }

        protected override bool Accepts(BusinessComponent item)
        {
            IServiceContractRate rate = (IServiceContractRate)item;
            // A key of 0 or less turns its filter off, so with Contract 5 and ContractorContact 0
            // every rate of contract 5 passes, whatever its contractor.
            return (Contract <= 0 || rate.Contract.ContractKey == Contract)
                && (ContractorContact <= 0 || rate.ContractorContact.IdentityKey == ContractorContact);
        }

        /// <summary>
        /// Loads the contract's rates of that contractor and line item; an empty argument matches any.
        /// </summary>
        public Result LoadByLineItem(int contractKey, string contractorId, string section, string subsection, string reference)
        {
            DBOperativeCollection wheres = new DBOperativeCollection();
            // The contract key is always filtered on, even when it is 0 or less, unlike the four
            // text values.
            wheres.Add(new IDOperativeByCommonID("Contract", "ServiceContractRate.Contract.ContractKey", ComparisonOperator.Equals, contractKey));
            // paths and values are parallel, so index i of one goes with index i of the other;
            // keep both in the same order and length.
            string[] paths = { "ContractorContact.ContractorId", "ContractLineItem.Section", "ContractLineItem.Subsection", "ContractLineItem.Reference" };
            string[] values = { contractorId, section, subsection, reference };
            for (int i = 0; i < paths.Length; i++)
            {
                // Null, empty and whitespace-only values add no filter, and the others are
                // compared trimmed, so a reference of " A1 " filters on "A1".
                if (values[i] != null && values[i].Trim().Length > 0)
                {
                    wheres.Add(new IDOperativeByCommonID("Contract", "ServiceContractRate." + paths[i], ComparisonOperator.Equals, values[i].Trim()));
                }
            }
            return Load(wheres);
        }
    }
}
