// Stand-in for the Welririx Resources module: contacts and contractors.
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources
{
    public interface IContactIdentity : IBusinessComponent
    {
        int IdentityKey { get; set; }
        string ContractorId { get; set; }
        string IsContractor { get; set; }
        string LastName { get; set; }
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string ContactType { get; set; }
        string Address { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Zip { get; set; }
        string Phone { get; set; }
        string Fax { get; set; }
        Result LoadByContractorId();
    }

    public class ContactIdentity : BusinessComponent, IContactIdentity
    {
        public ContactIdentity()
        {
            Clear();
        }

        protected override string KeyName { get { return "IdentityKey"; } }

        public int IdentityKey { get; set; }
        public string ContractorId { get; set; }
        public string IsContractor { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string ContactType { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }

        public Result LoadByContractorId()
        {
            return LoadBy("ContractorId", ContractorId);
        }
    }

    public class ContactIdentityCollection : BusinessCollection<ContactIdentity>
    {
    }
}
