using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class VendorController : ApiController
    {
        public IActionResult Index() => View();

        public Task<ContentResult> GetVendorList() => Api("/api/ApiVendor/VendorList");

        /// <summary>
        /// Deactivates an active vendor, activates an inactive one.
        /// </summary>
        [HttpPost]
        public Task<ContentResult> DeleteVendorInfo(Dictionary<string, string> data) => Api("/api/ApiVendor/DeleteVendorInfo", data);
    }
}
