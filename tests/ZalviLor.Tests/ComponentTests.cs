using AuthSystem.Manager;
using AuthSystem.Models;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;
using ZalviLor.Views.Shared.Components;

namespace ZalviLor.Tests;

/// <summary>
/// Renders the components against the running stand-in, with the settings the app's start sets.
/// </summary>
[Collection("app")]
public class ComponentTests : IDisposable
{
    private readonly BunitContext context = new();
    /// <summary>
    /// Counts the requests that go through the injected client.
    /// </summary>
    private readonly CountingHandler handler = new();

    public ComponentTests()
    {
        context.Services.AddSingleton(Options.Create(new AppSettings()));
        context.Services.AddSingleton(new HttpClient(handler));
        // This is static and shared by every test in the "app" collection, so each test sets the
        // values it relies on.
        DBConn.HttpString = AppFixture.Api;
    }

    [Fact]
    public void The_list_loads_through_the_injected_client()
    {
        // Set here because the failure theory leaves a wrong key behind.
        DBConn.ApiKeyString = AppFixture.ApiKey;
        var list = context.Render<_qr>();
        list.WaitForAssertion(() => Assert.Contains("Osaka", list.Markup));
        // Exactly one request was sent, so the first load is not repeated.
        Assert.Equal(1, handler.Sent);
    }

    /// <summary>
    /// A refused key or an API that can't be reached gives the empty list, not "Loading..." for good.
    /// </summary>
    [Theory]
    [InlineData(AppFixture.Api, "not-the-key")]
    [InlineData("http://127.0.0.1:1", AppFixture.ApiKey)]
    public void A_failed_first_load_shows_no_record(string api, string key)
    {
        var output = new StringWriter();
        // Captured because the assertion below reads "API Error:" from console output.
        Console.SetOut(output);
        (DBConn.HttpString, DBConn.ApiKeyString) = (api, key);
        var list = context.Render<_qr>();
        list.WaitForAssertion(() => Assert.Contains("API Error:", output.ToString()));
        list.WaitForAssertion(() => Assert.Contains("No Record Found!", list.Markup));
    }

    private sealed class CountingHandler() : DelegatingHandler(new HttpClientHandler())
    {
        public int Sent;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Sent++;
            return base.SendAsync(request, cancellationToken);
        }
    }

    public void Dispose()
    {
        context.Dispose();
        // Console.SetOut replaced the writer for the whole process, so a standard output writer is
        // put back.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }
}
