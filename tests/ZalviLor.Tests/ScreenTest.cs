using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

/// <summary>
/// What the screen tests share: the started app and the steps a user takes on every list.
/// </summary>
[Collection("app")]
public abstract class ScreenTest(AppFixture app)
{
    protected Task<IPage> Open(string path) => app.OpenAsync(path);

    /// <summary>
    /// Types a search and commits it. Typing and committing each start a load, so it waits for both
    /// to land before the next step: a later answer would draw its search back into the box.
    /// </summary>
    protected static async Task SearchFor(IPage page, string text)
    {
        var search = page.Locator("input[style^='padding: 8px']");
        await search.FillAsync(text);
        await search.PressAsync("Enter");
        await page.WaitForTimeoutAsync(500);
    }

    /// <summary>
    /// A search from page 2 keeps the rows that hold the text, from its first page; one that matches
    /// nothing shows "No Record Found!".
    /// </summary>
    protected static async Task SearchNarrows(IPage page, string table, string text, int count)
    {
        await ToPageTwo(page);
        await SearchFor(page, text);
        await Expect(page.Locator(table + " tbody tr")).ToHaveCountAsync(count);
        await Expect(page.Locator(table + " tbody tr", new() { HasText = text })).ToHaveCountAsync(count);
        await SearchFor(page, "no such row");
        await Expect(page.Locator(table + " tbody")).ToHaveTextAsync("No Record Found!");
    }

    protected static async Task ToPageTwo(IPage page)
    {
        await page.GetByText("Next", new() { Exact = true }).ClickAsync();
        await Expect(page.GetByText("Page 2 of")).ToBeVisibleAsync();
    }

    /// <summary>
    /// Waits until the cells that the selector picks are in order, compared as the stand-in does.
    /// </summary>
    protected static Task Sorted(IPage page, string cells, bool descending) =>
        page.WaitForFunctionAsync(@"([cells, descending]) => {
            const v = [...document.querySelectorAll(cells)].map(td => td.innerText.trim().toUpperCase());
            return v.length > 1 && v.every((x, i) => i == 0 || (descending ? v[i - 1] >= x : v[i - 1] <= x));
        }", new object[] { cells, descending });

    /// <summary>
    /// Sorts by a header twice: the first click sorts up, the next down.
    /// </summary>
    protected static async Task SortsBothWays(IPage page, string header, string cells)
    {
        await page.Locator("th", new() { HasText = header }).ClickAsync();
        await Sorted(page, cells, false);
        await page.Locator("th", new() { HasText = header }).ClickAsync();
        await Sorted(page, cells, true);
    }

    /// <summary>
    /// Next, Previous and a page button move between pages, and the pager's texts follow.
    /// </summary>
    protected static async Task PagesThrough(IPage page, int pageSize, int totalPages)
    {
        await Expect(page.GetByText($"Page 1 of {totalPages}")).ToBeVisibleAsync();
        await Expect(page.GetByText("Previous", new() { Exact = true })).ToBeDisabledAsync();
        await page.GetByText("Next", new() { Exact = true }).ClickAsync();
        await Expect(page.GetByText($"Page 2 of {totalPages}")).ToBeVisibleAsync();
        await Expect(page.GetByText($"Showing {pageSize + 1} to {2 * pageSize}")).ToBeVisibleAsync();
        await page.GetByText("Previous", new() { Exact = true }).ClickAsync();
        await Expect(page.GetByText($"Showing 1 to {pageSize}")).ToBeVisibleAsync();
        await page.Locator($"input[type=button][value='{totalPages}']").ClickAsync();
        await Expect(page.GetByText($"Page {totalPages} of {totalPages}")).ToBeVisibleAsync();
        await Expect(page.GetByText("Next", new() { Exact = true })).ToBeDisabledAsync();
    }

    /// <summary>
    /// Answers an iziToast confirmation and waits until it is gone.
    /// </summary>
    protected static async Task Confirm(IPage page, string answer)
    {
        await page.Locator(".iziToast-buttons button", new() { HasText = answer }).ClickAsync();
        await Expect(page.Locator(".iziToast-buttons")).ToHaveCountAsync(0);
    }
}
