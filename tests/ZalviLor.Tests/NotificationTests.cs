using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

/// <summary>
/// The fixture adds notifications up to 14 pages, so that the pager shows each of its forms.
/// </summary>
public class NotificationTests(AppFixture app) : ScreenTest(app)
{
    private static async Task<string[]> PageButtons(IPage page) =>
        (await page.Locator("input[type=button]").EvaluateAllAsync<string[]>("b => b.map(x => x.value)"));

    [Fact]
    public async Task Browses_notifications_by_page()
    {
        var page = await Open("/Notification");
        await PagesThrough(page, 15, 14);
    }

    [Fact]
    public async Task Header_sorts_notifications_both_ways()
    {
        var page = await Open("/Notification");
        await SortsBothWays(page, "Details", "tbody td:nth-child(1)");
    }

    [Fact]
    public async Task Pager_shows_the_first_pages_a_window_round_the_current_page_or_the_last_pages()
    {
        var page = await Open("/Notification");
        // On page 1 the pager shows the first five pages, then the last.
        Assert.Equal(["1", "2", "3", "4", "5", "14"], await PageButtons(page));
        await page.Locator("input[type=button][value='5']").ClickAsync();
        await Expect(page.GetByText("Page 5 of 14")).ToBeVisibleAsync();
        // On page 5 it shows two pages either side, plus the first and last: 1, 3 to 7, 14.
        Assert.Equal(["1", "3", "4", "5", "6", "7", "14"], await PageButtons(page));
        await page.Locator("input[type=button][value='7']").ClickAsync();
        await Expect(page.GetByText("Page 7 of 14")).ToBeVisibleAsync();
        // On page 7 the window moves along: 1, 5 to 9, 14.
        Assert.Equal(["1", "5", "6", "7", "8", "9", "14"], await PageButtons(page));
        await page.Locator("input[type=button][value='9']").ClickAsync();
        await Expect(page.GetByText("Page 9 of 14")).ToBeVisibleAsync();
        // Near the end the run reaches the last page, so 7 through 14 show with no gap.
        Assert.Equal(["1", "7", "8", "9", "10", "11", "12", "13", "14"], await PageButtons(page));
        await page.Locator("input[type=button][value='14']").ClickAsync();
        await Expect(page.GetByText("Page 14 of 14")).ToBeVisibleAsync();
        // On the last page, the two before it show alongside page 1.
        Assert.Equal(["1", "12", "13", "14"], await PageButtons(page));
    }
}
