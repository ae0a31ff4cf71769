/*
 * Defines a contract line item on the BusinessComponent base. It holds its section, reference,
 * dates and rate range, a read-only link to its parent contract, and its rates as a child
 * collection. Add and update go straight to the base.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Contract
{
    public interface IServiceContractLineItem : IBusinessComponent
    {
        int ContractLineItemKey { get; set; }
        IServiceContract Contract { get; }
        string Section { get; set; }
        string Subsection { get; set; }
        string Reference { get; set; }
        string Description { get; set; }
        DateTime EffectiveDate { get; set; }
        DateTime ExpireDate { get; set; }
        decimal MinimumRate { get; set; }
        decimal MaximumRate { get; set; }
        bool VariableRate { get; set; }
        IServiceContractRateCollection ServicesRates { get; }
        Result AddLineItem();
        Result UpdateLineItem();
    }

    public interface IServiceContractLineItemCollection : IBusinessCollection
    {
    }

    public class ServiceContractLineItem : BusinessComponent, IServiceContractLineItem
    {
        public ServiceContractLineItem()
        {
            Clear();
        }

        protected override string KeyName
        {
            get { return "ContractLineItemKey"; }
        }

        public int ContractLineItemKey { get; set; }

        public IServiceContract Contract
        {
            // With a type argument, this name resolves to the inherited generic Reference method,
            // not the string Reference property declared below. "Contract" matches the name
            // ServiceContract passes to Children for its line items.
            get { return Reference<ServiceContract>("Contract"); }
        }

        public string Section { get; set; }
        public string Subsection { get; set; }
        public string Reference { get; set; }
        public string Description { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public decimal MinimumRate { get; set; }
        public decimal MaximumRate { get; set; }
        public bool VariableRate { get; set; }

        public IServiceContractRateCollection ServicesRates
        {
            // "ContractLineItem" is passed as the link name back to this item, just as
            // ServiceContract passes "Contract" for its line items.
            get { return Children<ServiceContractRateCollection>("ServicesRates", "ContractLineItem"); }
        }

        public Result AddLineItem()
        {
            return Add();
        }

        public Result UpdateLineItem()
        {
            return Update();
        }
    }

    public class ServiceContractLineItemCollection : BusinessCollection<ServiceContractLineItem>, IServiceContractLineItemCollection
    {
    }
}
