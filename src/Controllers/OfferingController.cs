using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    /// <summary>
    /// Each POST action hands the posted form fields and one API path to Api.
    /// </summary>
    public class OfferingController : ApiController
    {
        public IActionResult Index() => View();

        /// <summary>
        /// The form's data, id 0 for a new offering.
        /// </summary>
        [HttpPost]
        public Task<ContentResult> SaveOffering(Dictionary<string, string> data) => Api("/api/ApiOffering/SaveOffering", data);

        /// <summary>
        /// The path keeps the spelling "ApiNotifcation"; any change must match the API's route
        /// exactly.
        /// </summary>
        [HttpPost]
        public Task<ContentResult> PostNotifications(Dictionary<string, string> data) => Api("/api/ApiNotifcation/PostNotification", data);

        [HttpPost]
        public Task<ContentResult> DeleteOffering(Dictionary<string, string> data) => Api("/api/ApiOffering/DeleteOffering", data);
    }
}
