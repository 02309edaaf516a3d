using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Playwright;
using Xunit;

namespace ZalviLor.Tests;

/// <summary>
/// Starts the API stand-in and the app as the README does, adds notifications enough for every
/// pager branch, and opens the screens in one headless Debian Chromium.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    public const string App = "http://127.0.0.1:5000";
    public const string Api = "http://127.0.0.1:5080";
    public const string ApiKey = "local-stand-in-key";
    public static readonly string Root = FindRoot();

    private readonly List<Process> processes = new();
    private IPlaywright playwright;
    private IBrowser browser;

    private static string FindRoot()
    {
        var dir = AppContext.BaseDirectory;
        // If no parent folder holds the project, dir becomes null past the root and Path.Combine
        // throws.
        while (!File.Exists(Path.Combine(dir, "src", "ZalviLor.csproj")))
            dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public async Task InitializeAsync()
    {
        // With --no-build, both projects must already be built before the tests start.
        foreach (var project in new[] { "stubs/AuthSystemApi", "src" })
            processes.Add(Process.Start(new ProcessStartInfo("dotnet", "run --no-build") { WorkingDirectory = Path.Combine(Root, project) }));
        using var http = new HttpClient();
        // Waits until an app route answers. 120 tries 500 ms apart is about 60 seconds.
        for (var tries = 0; !(await Answers(http, App + "/Register/GetPosition")); tries++)
        {
            if (tries == 120) throw new TimeoutException("The app did not start.");
            await Task.Delay(500);
        }
        using var api = new HttpClient();
        api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ApiKey);
        // These are posted without an id, so each one is added as a new row. NotificationTests
        // counts on the pages they make.
        for (var i = 0; i < 170; i++)
            await api.PostAsync(Api + "/api/ApiNotifcation/PostNotification",
                new StringContent($"{{\"Details\":\"Pager row {i}\",\"Module\":\"Test\"}}", Encoding.UTF8, "application/json"));
        // Every Expect waits up to 15 seconds, since lists draw only after a round trip to the
        // API.
        Assertions.SetDefaultExpectTimeout(15000);
        playwright = await Playwright.CreateAsync();
        // Runs the system Chromium at /usr/bin/chromium rather than a browser Playwright
        // downloads.
        browser = await playwright.Chromium.LaunchAsync(new()
        {
            ExecutablePath = "/usr/bin/chromium",
            Args = ["--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--disable-sync"]
        });
    }

    private static async Task<bool> Answers(HttpClient http, string url)
    {
        // A refused connection while the processes start counts as not ready yet, not as a
        // failure.
        try { return (await http.GetAsync(url)).IsSuccessStatusCode; }
        catch (HttpRequestException) { return false; }
    }

    /// <summary>
    /// Opens a screen and waits until its circuit has drawn the list anew over the prerendered one.
    /// </summary>
    public async Task<IPage> OpenAsync(string path)
    {
        var page = await browser.NewPageAsync();
        // Once a handler is attached, Playwright leaves dialogs to it. Dismissing them keeps a
        // native dialog from stalling the page.
        page.Dialog += (_, dialog) => dialog.DismissAsync();
        // Marks the prerendered wrapper once the DOM is parsed. A wrapper drawn again by the
        // circuit lacks the mark, and the wait below relies on that.
        await page.AddInitScriptAsync("document.addEventListener('DOMContentLoaded', () => document.getElementById('register-table_wrapper').prerendered = true)");
        await page.GotoAsync(App + path);
        await page.WaitForFunctionAsync("() => { const w = document.getElementById('register-table_wrapper'); return w && !w.prerendered && !w.innerText.includes('Loading...'); }");
        return page;
    }

    public async Task DisposeAsync()
    {
        await (browser?.CloseAsync() ?? Task.CompletedTask);
        playwright?.Dispose();
        // Kill(true) also ends the child processes that dotnet run started.
        foreach (var process in processes)
            process.Kill(true);
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
