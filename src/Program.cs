using AuthSystem.Manager;
using AuthSystem.Models;
using Microsoft.Extensions.FileProviders;
using ZalviLor.ViewModel;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddControllersWithViews();
builder.Services.AddServerSideBlazor();
builder.Services.AddHttpClient();
builder.Services.AddScoped<GlobalVariable>();
builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));
// These are static, not injected. Components read DBConn on every use, and tests overwrite these
// values directly.
DBConn.HttpString = builder.Configuration["DBConn:HttpString"];
DBConn.ApiKeyString = builder.Configuration["DBConn:ApiKeyString"];

var app = builder.Build();

app.UseStaticFiles();
// Files under node_modules are served at /lib.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.UseRouting();
app.MapBlazorHub();
// The root has no page of its own, so it goes to the offering screen.
app.MapGet("/", () => Results.Redirect("/Offering"));
app.MapControllerRoute("default", "{controller}/{action=Index}/{id?}");

app.Run();
