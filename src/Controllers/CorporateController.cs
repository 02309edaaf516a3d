using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class CorporateController : ApiController
    {
        public Task<ContentResult> GetCompanyList() => Api("/api/ApiCorporate/CompanyList");

        public Task<ContentResult> GetMembershipListOption() => Api("/api/ApiMembership/MembershipList");

        /// <summary>
        /// The user Id of company CorpId, as a one-element array.
        /// </summary>
        [HttpPost]
        public Task<ContentResult> GetCorpUserListId(Dictionary<string, string> data) => Api("/api/ApiRegister/GetCorpUserListId", data);
    }
}
