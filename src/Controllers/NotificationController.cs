using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    /// <summary>
    /// Holds no forwarding actions; notifications are posted through
    /// OfferingController.PostNotifications instead.
    /// </summary>
    public class NotificationController : Controller
    {
        public IActionResult Index() => View();
    }
}
