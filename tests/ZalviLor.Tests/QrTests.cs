/*
 * Runs the shared list checks against the /QR scan trail: paging at 15 rows over 3 pages, a search
 * for "osaka" that must leave 7 rows, and sorting by the City column.
 */
using Xunit;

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
        await SearchNarrows(page, "table", "osaka", 7);
    }

    [Fact]
    public async Task Header_sorts_the_scan_trail_both_ways()
    {
        var page = await Open("/QR");
        await SortsBothWays(page, "City", "tbody td:nth-child(4)");
    }
}
