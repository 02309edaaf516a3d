using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class QRController : Controller
    {
        /// <summary>
        /// Only serves the view; the _qr list calls the API itself.
        /// </summary>
        public IActionResult Index() => View();
    }
}
