using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class RegisterController : ApiController
    {
        public IActionResult Index() => View();

        public Task<ContentResult> GetPosition() => Api("/api/ApiRegister/PositionList");

        /// <summary>
        /// The user form's values for user id.
        /// </summary>
        [HttpPost]
        public Task<ContentResult> UpdateUser(Dictionary<string, string> data) => Api("/api/ApiRegister/UpdateUser", data);
    }
}
