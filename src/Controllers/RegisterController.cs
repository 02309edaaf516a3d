using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class RegisterController : ApiController
    {
        public IActionResult Index() => View();

        public Task<ContentResult> GetPosition() => Api("/api/ApiRegister/PositionList");
    }
}
