/*
 * Drives the /Register user list in a browser through the ScreenTest helpers, and each test opens
 * its own page. Paging, search and sorting reuse the shared checks. The filter test steps through
 * the filter dialog and checks how each control narrows the 35 users. The edit test opens one
 * user's dialog, checks the values it loaded, saves a change and confirms that the picture is
 * kept.
 */
using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

public class RegisterTests(AppFixture app) : ScreenTest(app)
{
    /// <summary>
    /// Scoped to the body of #register-table, so only user rows are counted.
    /// </summary>
    private static ILocator Rows(IPage page) => page.Locator("#register-table tbody tr");

    [Fact]
    public async Task Browses_users_by_page()
    {
        var page = await Open("/Register");
        // 35 users at 15 per page gives 3 pages, with page 2 showing "Showing 16 to 30".
        await PagesThrough(page, 15, 3);
    }

    [Fact]
    public async Task Search_narrows_users_and_a_miss_shows_no_record()
    {
        var page = await Open("/Register");
        // From page 2, the search must leave 3 rows that each contain "rivera", and a miss must
        // show "No Record Found!".
        await SearchNarrows(page, "#register-table", "rivera", 3);
    }

    [Fact]
    public async Task Header_sorts_users_both_ways()
    {
        var page = await Open("/Register");
        // Email is the third column of the user table.
        await SortsBothWays(page, "Email", "#register-table tbody td:nth-child(3)");
    }

    [Fact]
    public async Task Filters_narrow_users_and_clear_brings_all_back()
    {
        var page = await Open("/Register");
        await ToPageTwo(page);
        await page.ClickAsync("button.filter");
        await Expect(page.Locator(".filterModal")).ToBeVisibleAsync();
        // Corporate option 3 must give 9 entries. Since 9 is under the page size of 15, all of
        // them are on screen, and each one's fifth cell reads Summit Foods.
        await page.SelectOptionAsync("#corporateFilterBlazor", "3");
        await Expect(page.GetByText("of 9 entries")).ToBeVisibleAsync();
        await Expect(page.Locator("#register-table tbody td:nth-child(5)", new() { HasText = "Summit Foods" })).ToHaveCountAsync(9);
        // Each filter narrows the result of the ones before it: male leaves 5, then not VIP leaves
        // 4, then registered leaves 3.
        await page.CheckAsync("#male");
        await Expect(Rows(page)).ToHaveCountAsync(5);
        await page.CheckAsync("#notvip");
        await Expect(Rows(page)).ToHaveCountAsync(4);
        await page.CheckAsync("#registered");
        await Expect(Rows(page)).ToHaveCountAsync(3);
        await Expect(Rows(page).Filter(new() { HasText = "REGISTERED" })).ToHaveCountAsync(3);
        // All statuses lifts only the status filter, so the count returns to the 4 from before it.
        await page.CheckAsync("#allStatus");
        await Expect(Rows(page)).ToHaveCountAsync(4);
        // Position 2, added to the filters still set, leaves a single user.
        await page.SelectOptionAsync("#positionFilterBlazor", "2");
        await Expect(Rows(page)).ToHaveCountAsync(1);
        await Expect(Rows(page)).ToContainTextAsync("Aldo");
        await page.GetByText("Clear", new() { Exact = true }).ClickAsync();
        // Clear drops every filter and brings back all 35 entries.
        await Expect(page.GetByText("of 35 entries")).ToBeVisibleAsync();
        await page.Locator(".closeFilterbtn").ClickAsync();
        await Expect(page.Locator(".filterModal")).ToBeHiddenAsync();
    }

    [Fact]
    public async Task Edits_a_user_and_keeps_the_picture()
    {
        var page = await Open("/Register");
        // The search must leave exactly one row, because the edit click below needs a single
        // match.
        await SearchFor(page, "EMP-1002");
        await Expect(Rows(page)).ToHaveCountAsync(1);
        await Rows(page).Locator(".tbl-edit").ClickAsync();
        await Expect(page.Locator("#registermodal")).ToBeVisibleAsync();
        // The dialog is filled from the saved user, and its selects hold ids rather than the shown
        // names.
        await Expect(page.Locator("#email")).ToHaveValueAsync("ben.santos@corp.example");
        await Expect(page.Locator("#empid")).ToHaveValueAsync("EMP-1002");
        await Expect(page.Locator("#user-position")).ToHaveValueAsync("2");
        await Expect(page.Locator("#user-corporate-option")).ToHaveValueAsync("2");
        await Expect(page.Locator("#gender")).ToHaveValueAsync("Male");
        await Expect(page.Locator("#vip-option")).ToHaveValueAsync("0");
        await Expect(page.Locator("#mem-option")).ToHaveValueAsync("2");
        // Only the last name and position change and the picture is left alone, so after saving,
        // the row must still show the same image.
        await page.FillAsync("#lname", "Santiago");
        await page.SelectOptionAsync("#user-position", "5");
        await page.ClickAsync("#btn-register");
        await Expect(page.Locator(".iziToast-message", new() { HasText = "Successfully Updated" })).ToBeVisibleAsync();
        await Expect(page.Locator("#registermodal")).ToBeHiddenAsync();
        await Expect(Rows(page)).ToContainTextAsync("Ben Santiago");
        // Position option 5 must show as Director.
        await Expect(Rows(page)).ToContainTextAsync("Director");
        await Expect(Rows(page).Locator("img")).ToHaveAttributeAsync("src", "/assets/img/bensantos.png");
    }
}
