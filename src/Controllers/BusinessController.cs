using Microsoft.AspNetCore.Mvc;

namespace ZalviLor.Controllers
{
    public class BusinessController : ApiController
    {
        private readonly IWebHostEnvironment environment;

        public BusinessController(IWebHostEnvironment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Saves an uploaded image under wwwroot/assets/img, where the API's image addresses point;
        /// an edit that keeps its image posts no file.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UploadFile(IFormFile file)
        {
            if (file != null)
            {
                var folder = Path.Combine(environment.WebRootPath, "assets", "img");
                Directory.CreateDirectory(folder);
                using var stream = System.IO.File.Create(Path.Combine(folder, Path.GetFileName(file.FileName)));
                await file.CopyToAsync(stream);
            }
            return Json(new { stats = "Success!" });
        }

        public Task<ContentResult> GetBusinessTypeList() => Api("/api/ApiBusinessType/BusinessTypeListv2");
    }
}
