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

    public ComponentTests()
    {
        context.Services.AddSingleton(Options.Create(new AppSettings()));
        context.Services.AddSingleton(new HttpClient());
        DBConn.HttpString = AppFixture.Api;
    }

    [Fact]
    public void A_refused_answer_leaves_the_list_loading()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        DBConn.ApiKeyString = "not-the-key";
        var list = context.Render<_qr>();
        list.WaitForAssertion(() => Assert.Contains("API Error:", output.ToString()));
        Assert.Contains("Loading...", list.Markup);
    }

    public void Dispose()
    {
        context.Dispose();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }
}
