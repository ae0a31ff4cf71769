// Stand-in for the Welririx Resources module's contractor look-up: it closes at once and hands back
// the key of the contractor with the given id, or -1.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Resources
{
    public class ContractorLookupApplet : ChildVisualApplet
    {
        public Result InitView(string contractorId)
        {
            ContactIdentity contact = new ContactIdentity();
            contact.ContractorId = contractorId ?? "";
            Result result = contact.LoadByContractorId();
            return CloseModalView(true, result.IsNoDataFound ? -1 : contact.IdentityKey);
        }
    }
}
