using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

public class OfferingTests(AppFixture app) : ScreenTest(app)
{
    /// <summary>
    /// Matches any row whose text contains the name, so a name that is a prefix of another matches
    /// both rows.
    /// </summary>
    private static ILocator Row(IPage page, string name) => page.Locator("#offering-table tbody tr", new() { HasText = name });

    [Fact]
    public async Task Browses_offerings_by_page()
    {
        var page = await Open("/Offering");
        await PagesThrough(page, 12, 3);
    }

    [Fact]
    public async Task Search_narrows_offerings_and_a_miss_shows_no_record()
    {
        var page = await Open("/Offering");
        await SearchNarrows(page, "#offering-table", "holiday", 3);
    }

    [Fact]
    public async Task Header_sorts_offerings_both_ways()
    {
        var page = await Open("/Offering");
        await SortsBothWays(page, "Vendor Name", "#offering-table tbody td:nth-child(3)");
    }

    [Fact]
    public async Task Adds_an_offering_with_its_image_and_a_notification()
    {
        var page = await Open("/Offering");
        await page.ClickAsync("#add-offering");
        // Waits for the vendor list to load before the form is filled, because the select is set
        // to vendor 3 below.
        await Expect(page.Locator("#vendor-option option[value='3']")).ToHaveTextAsync("Lotus Spa");
        await Expect(page.Locator("#btype-option option")).ToHaveCountAsync(5);
        await Expect(page.Locator("#memtier-option option")).ToHaveCountAsync(3);
        await page.FillAsync("#offeringname", "Added Test Offer");
        await page.FillAsync("#promodesc", "Added by a test");
        await page.SelectOptionAsync("#vendor-option", "3");
        await page.FillAsync("#offeringurl", "https://offers.example/added");
        // The image is given as bytes in memory, so no file on disk is needed.
        await page.SetInputFilesAsync("#img", new FilePayload { Name = "photo.png", MimeType = "image/png", Buffer = Convert.FromBase64String(Png) });
        await page.ClickAsync("#btn-save");
        await Confirm(page, "YES");
        await Expect(page.Locator(".iziToast-message", new() { HasText = "Successfully Added" })).ToBeVisibleAsync();
        await Expect(page.Locator("#offeringmodal")).ToBeHiddenAsync();
        await Expect(Row(page, "Added Test Offer")).ToContainTextAsync("Lotus Spa");
        var src = await Row(page, "Added Test Offer").Locator("img").GetAttributeAsync("src");
        // The row's image address must actually be served, not just be present in the markup.
        Assert.Equal(200, (int)(await page.APIRequest.GetAsync(src)).Status);

        // Adding an offering also posts a notification that names it.
        var notifications = await Open("/Notification");
        await Expect(notifications.GetByText("Has new Offering Added Test Offer")).ToBeVisibleAsync();
    }

    [Fact]
    public async Task Edits_an_offering_and_keeps_its_image()
    {
        var page = await Open("/Offering");
        await SearchFor(page, "Family Deal 2");
        // Kept so the check below can show that saving without a new file leaves the image as it
        // was.
        var image = await Row(page, "Family Deal 2").Locator("img").GetAttributeAsync("src");
        await Row(page, "Family Deal 2").Locator(".tbl-edit").ClickAsync();
        await Expect(page.Locator("#offeringmodal")).ToBeVisibleAsync();
        await Expect(page.Locator("#offeringname")).ToHaveValueAsync("Family Deal 2");
        await Expect(page.Locator("#vendor-option")).ToHaveValueAsync("2");
        await Expect(page.Locator("#btype-option")).ToHaveValueAsync("2");
        await Expect(page.Locator("#memtier-option")).ToHaveValueAsync("2");
        // Date inputs hold their value as yyyy-MM-dd, whatever format the list displays.
        await Expect(page.Locator("#startdate")).ToHaveValueAsync("2026-02-01");
        await Expect(page.Locator("#endate")).ToHaveValueAsync("2027-02-28");
        await Expect(page.Locator("#offerdays")).ToHaveValueAsync("Mon-Sun");
        await page.FillAsync("#offeringname", "Family Deal Renamed");
        await page.ClickAsync("#btn-save");
        await Confirm(page, "YES");
        await Expect(page.Locator(".iziToast-message", new() { HasText = "Successfully Updated" })).ToBeVisibleAsync();
        await SearchFor(page, "Family Deal Renamed");
        await Expect(Row(page, "Family Deal Renamed").Locator("img")).ToHaveAttributeAsync("src", image);
    }

    [Fact]
    public async Task Deletes_an_offering_on_yes_only()
    {
        var page = await Open("/Offering");
        await SearchFor(page, "Birthday Package 3");
        await Row(page, "Birthday Package 3").Locator(".tbl-delete").ClickAsync();
        // Answering NO must leave the offering in place.
        await Confirm(page, "NO");
        await SearchFor(page, "Birthday Package");
        await Expect(Row(page, "Birthday Package 3")).ToHaveCountAsync(1);
        await Row(page, "Birthday Package 3").Locator(".tbl-delete").ClickAsync();
        await Confirm(page, "YES");
        await Expect(page.Locator("#offering-table tbody")).ToHaveTextAsync("No Record Found!");
        // The blocking overlay must be gone too, not only the row.
        await Expect(page.Locator(".blockUI")).ToHaveCountAsync(0);
    }

    private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR4nGM4Y2yMFTEMLQkACspMgdVP2G4AAAAASUVORK5CYII=";
}
