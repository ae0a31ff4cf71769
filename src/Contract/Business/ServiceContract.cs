/*
 * Defines the service contract component on the BusinessComponent base. It holds plain data
 * properties, names ContractKey as its key, and exposes its line items as a child collection. It
 * loads by ContractID and passes add and update straight to the base. Deletion is wrapped in a
 * named transaction.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Contract
{
    public interface IServiceContract : IBusinessComponent
    {
        int ContractKey { get; set; }
        string ContractID { get; set; }
        string ContractDescription { get; set; }
        DateTime EffectiveDate { get; set; }
        DateTime ExpireDate { get; set; }
        string Comments { get; set; }
        IServiceContractLineItemCollection ContractLineItems { get; }
        Result LoadByID();
        Result AddServiceContract();
        Result UpdateServiceContract();
        Result DeleteServiceContract();
    }

    public interface IServiceContractCollection : IBusinessCollection
    {
    }

    public class ServiceContract : BusinessComponent, IServiceContract
    {
        /// <summary>
        /// The same name is passed to begin, commit and rollback.
        /// </summary>
        private const string m_DELETE = "DeleteServiceContract";

        public ServiceContract()
        {
            Clear();
        }

        protected override string KeyName
        {
            get { return "ContractKey"; }
        }

        public int ContractKey { get; set; }
        public string ContractID { get; set; }
        public string ContractDescription { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public string Comments { get; set; }

        public IServiceContractLineItemCollection ContractLineItems
        {
            // "Contract" is the name ServiceContractLineItem passes to Reference for its parent,
            // so both sides of the link use it.
            get { return Children<ServiceContractLineItemCollection>("ContractLineItems", "Contract"); }
        }

        /// <summary>
        /// Loads the contract whose ContractID is the one set.
        /// </summary>
        public Result LoadByID()
        {
            // The look-up uses the ContractID already set on this object, not ContractKey.
            return LoadBy("ContractID", ContractID);
        }

        public Result AddServiceContract()
        {
            return Add();
        }

        public Result UpdateServiceContract()
        {
            return Update();
        }

        /// <summary>
        /// Deletes the contract with its line items and their rates, in one transaction.
        /// </summary>
        public Result DeleteServiceContract()
        {
            Result result = BeginTransaction(m_DELETE);
            // When the transaction cannot begin, nothing is deleted and that failing result is
            // returned.
            if (result.IsSuccess)
            {
                ProcessCollectionsRecursively = true;
                result = Delete();
                // The recursive flag is switched off straight after Delete, so it is on for this
                // one call.
                ProcessCollectionsRecursively = false;
                // A delete that found no data is rolled back like a failure, and the commit or
                // rollback result is added onto the delete result.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    result += CommitTransaction(m_DELETE);
                }
                else
                {
                    result += RollBackTransaction(m_DELETE);
                }
            }
            return result;
        }
    }

    public class ServiceContractCollection : BusinessCollection<ServiceContract>, IServiceContractCollection
    {
    }
}
