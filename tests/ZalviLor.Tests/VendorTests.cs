/*
 * Drives the /Vendor list in a browser through the ScreenTest helpers and the vendor dialog. Each
 * test opens its own page, finds a vendor by name with SearchFor, and then works on its row
 * through Row. Tests change shared data and each works on a different vendor name. The
 * deactivation test opens /Offering in a second page to check the effect there, then goes back to
 * the first page to reactivate.
 */
using Microsoft.Playwright;
using Xunit;
using static Microsoft.Playwright.Assertions;

namespace ZalviLor.Tests;

public class VendorTests(AppFixture app) : ScreenTest(app)
{
    /// <summary>
    /// Scoped to the body of #vendor-table, so only vendor rows are counted.
    /// </summary>
    private static ILocator Rows(IPage page) => page.Locator("#vendor-table tbody tr");
    /// <summary>
    /// Matches by case-insensitive substring, so a name contained in another vendor's name hits
    /// both rows, and a click through it needs exactly one match.
    /// </summary>
    private static ILocator Row(IPage page, string name) => Rows(page).Filter(new() { HasText = name });

    [Fact]
    public async Task Browses_vendors_by_page()
    {
        var page = await Open("/Vendor");
        // 12 rows per page over 3 pages, so page 2 must read "Showing 13 to 24".
        await PagesThrough(page, 12, 3);
    }

    [Fact]
    public async Task Switches_between_active_and_inactive_vendors()
    {
        var page = await Open("/Vendor");
        // The toggle's text names the other view, so after switching to inactive vendors it reads
        // "View Active Vendor".
        await page.GetByText("View Inactive Vendor").ClickAsync();
        await Expect(page.GetByText("View Active Vendor")).ToBeVisibleAsync();
        await Expect(Row(page, "Sport Depot")).ToContainTextAsync("Activate");
        // "Activate" is also a substring of "Deactivate", so this check is what proves that no row
        // in the inactive view offers Deactivate.
        await Expect(Rows(page).Filter(new() { HasText = "Deactivate" })).ToHaveCountAsync(0);
        await page.GetByText("View Active Vendor").ClickAsync();
        await Expect(Row(page, "Toy Planet")).ToContainTextAsync("Deactivate");
        // Sport Depot appears only in the inactive view.
        await Expect(Row(page, "Sport Depot")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task Search_narrows_vendors_and_a_miss_shows_no_record()
    {
        var page = await Open("/Vendor");
        // HasText is case-insensitive, so rows containing "Spa" with a capital S count toward the
        // 3 as well.
        await SearchNarrows(page, "#vendor-table", "spa", 3);
    }

    [Fact]
    public async Task Header_sorts_vendors_both_ways()
    {
        var page = await Open("/Vendor");
        // Email is the second column of the vendor table.
        await SortsBothWays(page, "Email", "#vendor-table tbody td:nth-child(2)");
    }

    [Fact]
    public async Task Business_type_filter_keeps_its_vendors_and_clear_brings_all_back()
    {
        var page = await Open("/Vendor");
        await ToPageTwo(page);
        await page.GetByText("Filter By Business Type").ClickAsync();
        // The panel must offer five business-type checkboxes.
        await Expect(page.Locator(".filterBtype")).ToHaveCountAsync(5);
        // Each checkbox is reached through its label text, since every checkbox has the same
        // class.
        await page.Locator("label", new() { HasText = "Hotel" }).Locator(".filterBtype").CheckAsync();
        await Expect(Row(page, "Harbor Inn")).ToHaveCountAsync(1);
        await Expect(Row(page, "Toy Planet")).ToHaveCountAsync(0);
        // With Hotel and Spa both checked, Grand Palace Hotel must be listed.
        await page.Locator("label", new() { HasText = "Spa" }).Locator(".filterBtype").CheckAsync();
        await Expect(Row(page, "Grand Palace Hotel")).ToHaveCountAsync(1);
        // Clear must both restore vendors of other types and uncheck every box.
        await page.GetByText("Clear", new() { Exact = true }).ClickAsync();
        await Expect(Row(page, "Toy Planet")).ToHaveCountAsync(1);
        await Expect(page.Locator(".filterBtype:checked")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task Deactivating_expires_its_offerings_and_activating_brings_it_back()
    {
        var page = await Open("/Vendor");
        await SearchFor(page, "Noodle Bar");
        // The search leaves one row, so this click has a single target.
        await Row(page, "Noodle Bar").GetByText("Deactivate").ClickAsync();
        // Deactivating asks for confirmation in an iziToast, and Confirm waits for its buttons to
        // go before the next check.
        await Confirm(page, "YES");
        await Expect(page.Locator(".iziToast-message", new() { HasText = "Successfully Deactivated!" })).ToBeVisibleAsync();
        // The search still holds "Noodle Bar", and the active view no longer lists the vendor, so
        // the table shows the no-record text.
        await Expect(page.Locator("#vendor-table tbody")).ToHaveTextAsync("No Record Found!");
        await Expect(page.GetByText("View Inactive Vendor")).ToBeVisibleAsync();

        // A second page, so the vendor page keeps its search and view for the reactivation below.
        var offerings = await Open("/Offering");
        await SearchFor(offerings, "Noodle Bar");
        // Every offering of the vendor must now be expired: the first row reads Expired and no row
        // contains Active.
        await Expect(offerings.Locator("#offering-table tbody tr").First).ToContainTextAsync("Expired");
        await Expect(offerings.Locator("#offering-table tbody tr", new() { HasText = "Active" })).ToHaveCountAsync(0);

        await page.GetByText("View Inactive Vendor").ClickAsync();
        // GetByText is not exact here and would also match Deactivate, but in the inactive view
        // the row offers only Activate.
        await Row(page, "Noodle Bar").GetByText("Activate").ClickAsync();
        await Confirm(page, "YES");
        await Expect(page.Locator(".iziToast-message", new() { HasText = "Successfully Activated!" })).ToBeVisibleAsync();
        // After activation the inactive view is empty for this search.
        await Expect(page.Locator("#vendor-table tbody")).ToHaveTextAsync("No Record Found!");
        await Expect(page.GetByText("View Active Vendor")).ToBeVisibleAsync();
        await page.GetByText("View Active Vendor").ClickAsync();
        // Back in the active view, the vendor is listed as Active again.
        await Expect(Row(page, "Noodle Bar")).ToContainTextAsync("Active");
    }

    [Fact]
    public async Task Adds_a_vendor_through_the_dialog()
    {
        var page = await Open("/Vendor");
        await page.ClickAsync("#add-newuvendor");
        // The add dialog must open with an empty name box.
        await Expect(page.Locator("#vendorname")).ToHaveValueAsync("");
        await page.FillAsync("#vendorname", "Added Test Vendor");
        await page.FillAsync("#vendoremail", "added@vendors.example");
        // The business type is picked by its visible label, not its value.
        await page.SelectOptionAsync("#vendor-btype", new SelectOptionValue { Label = "Spa" });
        await page.ClickAsync("#btn-save-vendor");
        // Saving must take the dialog out of the page entirely, not just hide it.
        await Expect(page.Locator("#vendormodal")).ToHaveCountAsync(0);
        await Expect(Row(page, "Added Test Vendor")).ToContainTextAsync("added@vendors.example");
    }

    [Fact]
    public async Task Edits_a_vendor_through_the_dialog()
    {
        var page = await Open("/Vendor");
        await SearchFor(page, "Cedar Grill");
        await Row(page, "Cedar Grill").GetByText("Edit").ClickAsync();
        await Expect(page.Locator("#vendorname")).ToHaveValueAsync("Cedar Grill");
        // The select holds the business type's id, which is 2 for this vendor.
        await Expect(page.Locator("#vendor-btype")).ToHaveValueAsync("2");
        await Expect(page.Locator("#address")).ToHaveValueAsync("16 Main Street, Hillcrest");
        await page.FillAsync("#vendoremail", "orders@cedargrill.example");
        await page.ClickAsync("#btn-save-vendor");
        await Expect(Row(page, "Cedar Grill")).ToContainTextAsync("orders@cedargrill.example");
        // The edit updates the existing row instead of adding one, so the search still shows
        // exactly one row.
        await Expect(Rows(page)).ToHaveCountAsync(1);
    }

    [Fact]
    public async Task Duplicates_a_vendor_through_the_dialog()
    {
        var page = await Open("/Vendor");
        await SearchFor(page, "Olive Table");
        await Row(page, "Olive Table").GetByText("Duplicate").ClickAsync();
        await Expect(page.Locator("#vendorname")).ToHaveValueAsync("Olive Table");
        // Only the name changes, so the copy keeps the original email.
        await page.FillAsync("#vendorname", "Olive Table Uptown");
        await page.ClickAsync("#btn-save-vendor");
        // The search matches both names, so both rows show, and they share one email.
        await Expect(Rows(page)).ToHaveCountAsync(2);
        await Expect(Rows(page).Filter(new() { HasText = "olivetable@vendors.example" })).ToHaveCountAsync(2);
    }

    [Fact]
    public async Task Cancel_closes_the_dialog_and_changes_nothing()
    {
        var page = await Open("/Vendor");
        await SearchFor(page, "Pasta House");
        await Row(page, "Pasta House").GetByText("Edit").ClickAsync();
        await Expect(page.Locator("#vendorname")).ToHaveValueAsync("Pasta House");
        await page.FillAsync("#vendoremail", "cancelled@vendors.example");
        // Cancel must drop the typed email: the dialog leaves the page and the row keeps its old
        // address.
        await page.GetByText("Cancel", new() { Exact = true }).ClickAsync();
        await Expect(page.Locator("#vendormodal")).ToHaveCountAsync(0);
        await Expect(Row(page, "Pasta House")).ToContainTextAsync("pastahouse@vendors.example");
    }
}
