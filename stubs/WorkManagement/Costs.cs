// Stand-in for the Welririx WorkManagement and CRM modules: the costs charged against a contract and its rates.
using Welririx.Core.Business;

namespace Welririx.WorkManagement
{
    public class ChargedContract
    {
        public int ContractKey { get; set; }
    }

    public class ChargedContractRate
    {
        public int RateKey { get; set; }
    }

    public abstract class ChargedCost : BusinessComponent
    {
        protected override string KeyName { get { return "CostKey"; } }

        public int CostKey { get; set; }

        public ChargedContract Contract { get { return Owned<ChargedContract>("Contract"); } }

        public ChargedContractRate ContractRate { get { return Owned<ChargedContractRate>("ContractRate"); } }
    }

    public interface IContractorCost : IBusinessComponent
    {
        ChargedContractRate ContractRate { get; }
    }

    public interface IContractorCostCollection : IBusinessCollection
    {
    }

    public class ContractorCost : ChargedCost, IContractorCost
    {
    }

    public class ContractorCostCollection : BusinessCollection<ContractorCost>, IContractorCostCollection
    {
    }

    public interface IGroupProjectContractorCost : IBusinessComponent
    {
        ChargedContractRate ContractRate { get; }
    }

    public interface IGroupProjectContractorCostCollection : IBusinessCollection
    {
    }

    public class GroupProjectContractorCost : ChargedCost, IGroupProjectContractorCost
    {
    }

    public class GroupProjectContractorCostCollection : BusinessCollection<GroupProjectContractorCost>, IGroupProjectContractorCostCollection
    {
    }
}

namespace Welririx.CRM
{
    using Welririx.WorkManagement;

    public interface IContractorInspectionCost : IBusinessComponent
    {
        ChargedContractRate ContractRate { get; }
    }

    public interface IContractorInspectionCostCollection : IBusinessCollection
    {
    }

    public class ContractorInspectionCost : ChargedCost, IContractorInspectionCost
    {
    }

    public class ContractorInspectionCostCollection : BusinessCollection<ContractorInspectionCost>, IContractorInspectionCostCollection
    {
    }
}
