using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

public class QrTests(AppFixture app) : ScreenTest(app)
{
    [Fact]
    public async Task Browses_the_scan_trail_by_page()
    {
        var page = await Open("/QR");
        await PagesThrough(page, 15, 3);
    }

    [Fact]
    public async Task Search_narrows_the_scan_trail_and_a_miss_shows_no_record()
    {
        var page = await Open("/QR");
        await SearchFor(page, "osaka");
        await Expect(page.Locator("tbody tr")).ToHaveCountAsync(7);
        await Expect(page.Locator("tbody td:nth-child(4)", new() { HasText = "Osaka" })).ToHaveCountAsync(7);
        await SearchFor(page, "no such place");
        await Expect(page.Locator("tbody")).ToHaveTextAsync("No Record Found!");
    }

    [Fact]
    public async Task Header_sorts_the_scan_trail_both_ways()
    {
        var page = await Open("/QR");
        await SortsBothWays(page, "City", "tbody td:nth-child(4)");
    }
}
