/*
 * Renders a sortable, paged table of notifications, building its markup by hand with
 * RenderTreeBuilder and fetching each page from a web API. OnInitializedAsync runs the first load;
 * header clicks, page buttons and Previous/Next change the pageNumber, sortBy and sort fields and
 * then call LoadNotificationsAsync again. That method posts those fields as JSON, stores the first
 * returned PagedItems in notifications, and derives FromPage, ToPage and TotalPages from it.
 * BuildRenderTree and RenderPager then read those values on the next render.
 */
using AuthSystem.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZalviLor.Views.Shared.Components
{
    /// <summary>
    /// Applies the nested attribute below so the component renders in interactive server mode.
    /// Without an interactive mode, the onclick callbacks for sorting and paging would not be wired
    /// up.
    /// </summary>
    [_notification.ServerRenderModeAttribute]
    public class _notification : ComponentBase
    {
        [Inject] private IOptions<AppSettings> appSettings { get; set; }
        [Inject] private HttpClient Http { get; set; }
        // Filter
        private int pageNumber = 1;
        /// <summary>
        /// Rows per request; also used to compute the FromPage/ToPage range shown under the table.
        /// </summary>
        private int pageSize = 15;
        /// <summary>
        /// FromPage and ToPage are the 1-based record range in the "Showing X to Y" text,
        /// recomputed after every successful load.
        /// </summary>
        int FromPage = 0;
        int ToPage = 0;

        private string sortBy = "";
        private string sort = "";
        /// <summary>
        /// A single direction flag shared by all columns, flipped on every header click in SortBy.
        /// </summary>
        private bool isSort = true;

        private PagedItems? notifications;
        /// <summary>
        /// Holds the page count as an int for the pager layout in RenderPager; it is copied from
        /// the double notifications.TotalPage after each load.
        /// </summary>
        private int TotalPages = 1;

        private string apiUrl => AuthSystem.Manager.DBConn.HttpString;
        private string ApiKey => AuthSystem.Manager.DBConn.ApiKeyString;

        /// <summary>
        /// The same icon markup is used for every column header, whatever the current sort
        /// direction.
        /// </summary>
        private const string SortIconMarkup =
            "<div style=\"float: right; height: 100%;display: flex;align-items: center;\">" +
            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\">" +
            "<path fill=\"none\" stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"1.5\" " +
            "d=\"M11 10h7m-7 4h5m-5 4h3M11 6h10M7 18.813C6.607 19.255 5.56 21 5 21m-2-2.187C3.393 19.255 4.44 21 5 21m0 0v-6M3 5.188C3.393 4.745 4.44 3 5 3m2 2.188C6.607 4.745 5.56 3 5 3m0 0v6\" " +
            "color=\"currentColor\"></path></svg></div>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "register-table_wrapper");
            builder.AddAttribute(2, "class", "dataTables_wrapper no-footer");
            builder.AddAttribute(3, "style", "width:100%");

            // Stays null until the first load finishes. A failed first load gives an empty page,
            // so the "Loading..." text does not stay up after an error.
            if (notifications == null)
            {
                builder.AddMarkupContent(4, "<p><em>Loading...</em></p>");
            }
            else
            {
                builder.OpenElement(5, "table");
                // This overload adds the attribute with no explicit value.
                builder.AddAttribute(6, "id");
                builder.AddAttribute(7, "class", "myTableMedium");

                builder.OpenElement(8, "thead");
                builder.OpenElement(9, "tr");
                RenderSortHeader(builder, 10, "Details");
                RenderSortHeader(builder, 11, "Module");
                RenderSortHeader(builder, 12, "DateCreated");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "tbody");
                // An empty PagedItems has TotalRecord 0 and Items null, so this branch also keeps
                // the foreach below from running over a null list.
                if (notifications?.TotalRecord == 0)
                {
                    builder.AddMarkupContent(14, "<tr>No Record Found!</tr>");
                }
                else
                {
                    foreach (NotificationVM item in notifications?.Items)
                    {
                        builder.OpenElement(15, "tr");
                        builder.OpenElement(16, "td");
                        builder.AddContent(17, item.Details);
                        builder.CloseElement();
                        builder.OpenElement(18, "td");
                        builder.AddContent(19, item.Module);
                        builder.CloseElement();
                        builder.OpenElement(20, "td");
                        // Formats as day/month/year with the invariant culture, so the output does
                        // not change with the server's culture.
                        builder.AddContent(21, item.DateCreated.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();

                RenderPager(builder, 22);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Each header is wrapped in its own region so its inner sequence numbers 0 to 4 do not
        /// clash with the caller's numbering. The click handler passes the header text itself as
        /// the sortBy value.
        /// </summary>
        private void RenderSortHeader(RenderTreeBuilder builder, int sequence, string column)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortBy(column)));
            builder.AddAttribute(2, "style", "cursor: pointer;padding: 0 25px 0 0;");
            builder.AddMarkupContent(3, $"<span style=\"float: left; height: 100%;display: flex;align-items: center;\">{column}</span>");
            builder.AddMarkupContent(4, SortIconMarkup);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The page arrives as a method parameter, so each lambda captures its own copy rather than
        /// the caller's shared for-loop variable. This ensures each button selects its own page
        /// number.
        /// </summary>
        private void RenderPageButton(RenderTreeBuilder builder, int sequence, int page)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "value", page);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedPage(page)));
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPager(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            // With no records the whole pager is still built but hidden with the d-none class.
            builder.AddAttribute(1, "class", notifications.TotalRecord == 0 ? "d-none" : "d-flex justify-content-end align-items-center gap-3 mt-3 p-3 bg-danger");
            builder.AddAttribute(2, "style", "display: flex; justify-content: space-between; width: 100%; padding: 50px");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "width: 100%;");
            builder.OpenElement(5, "span");
            builder.AddContent(6, $"Showing {FromPage} to {ToPage}  of {notifications.TotalRecord} entries");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "gap: 8px;");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex justify-content-end align-items-center gap-3 mt-3 p-3 bg-danger");
            builder.AddAttribute(11, "style", "justify-content: end; display: flex; width: 100%; gap: 10px;");

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "class", "btn btn-secondary");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            // Blazor leaves out a false boolean attribute, so the button is disabled only while
            // CanGoPrev is false.
            builder.AddAttribute(15, "disabled", !CanGoPrev);
            builder.AddContent(16, "Previous");
            builder.CloseElement();

            // Chooses which page buttons to show. With 20 pages: current page 3 shows 1 to 5, an
            // ellipsis, then 20. Current page 8 shows 1 … 6 7 8 9 10 … 20. Current page 16 (not
            // below 20 - 5) shows 1 … 14 through 20.
            if (TotalPages <= 5)
            {
                for (int page = 1; page <= TotalPages; page++)
                {
                    RenderPageButton(builder, 17, page);
                }
            }
            else if (notifications.CurrentPage < 5)
            {
                for (int page = 1; page <= 5; page++)
                {
                    RenderPageButton(builder, 18, page);
                }
                builder.AddMarkupContent(19, "<span>...</span>");
                RenderPageButton(builder, 20, TotalPages);
            }
            else if (notifications.CurrentPage >= 5 && notifications.CurrentPage < TotalPages - 5)
            {
                RenderPageButton(builder, 21, 1);
                builder.AddMarkupContent(22, "<span>...</span>");
                for (int page = notifications.CurrentPage - 2; page <= notifications.CurrentPage + 2; page++)
                {
                    RenderPageButton(builder, 23, page);
                }
                builder.AddMarkupContent(24, "<span>...</span>");
                RenderPageButton(builder, 25, TotalPages);
            }
            else
            {
                RenderPageButton(builder, 26, 1);
                builder.AddMarkupContent(27, "<span>...</span>");
                for (int page = notifications.CurrentPage - 2; page <= TotalPages; page++)
                {
                    RenderPageButton(builder, 28, page);
                }
            }

            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "class", "btn btn-secondary");
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddAttribute(32, "disabled", !CanGoNext);
            builder.AddContent(33, "Next");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "display:flex; flex-direction: column; justify-content: center;");
            builder.OpenElement(36, "span");
            builder.AddAttribute(37, "style", "margin-top: 10px;text-align: center;");
            // Prints the server's double TotalPage directly, while the button layout above uses
            // the int copy TotalPages.
            builder.AddContent(38, $"Page {notifications.CurrentPage} of {notifications.TotalPage}");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// The first render happens before this await completes, while notifications is still null,
        /// which shows the loading text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadNotificationsAsync();
        }

        private async Task LoadNotificationsAsync()
        {
            // Serialised by Newtonsoft with these property names as written, nesting sortBy and
            // sort under "filter".
            var _DataPagination = new
            {
                pageNumber = pageNumber,
                pageSize = pageSize,
                filter = new
                {
                    sortBy = sortBy,
                    sort = sort
                }
            };

            List<PagedItems> list = new List<PagedItems>();
            // A new HttpClient is created for each load and disposed at the end of this block; the
            // bearer token is set on it before posting.
            using (HttpClient client = new HttpClient())
            {
                string url = $"{apiUrl}/api/ApiNotifcation/NotificationListV2";
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ApiKey);
                StringContent content = new StringContent(JsonConvert.SerializeObject(_DataPagination), Encoding.UTF8, "application/json");

                using HttpResponseMessage response = await AuthSystem.Manager.DBConn.PostAsync(client, url, content);
                {
                    // The body is read before the status check so that an error response's text
                    // can be logged.
                    string responseBody = await response.Content.ReadAsStringAsync();

                    // A failed call keeps the page on screen; a failed first load gives the empty page.
                    if (!response.IsSuccessStatusCode)
                    {
                        Console.WriteLine("API Error: " + responseBody);
                        // On a later failure, ??= leaves the previously shown page untouched.
                        notifications ??= new PagedItems();
                        return;
                    }

                    try
                    {
                        // The body is expected to be a JSON array; only its first element is used.
                        // If parsing throws, list stays empty, and a null result is handled by the
                        // ?. check below. In both cases an empty PagedItems is shown.
                        list = JsonConvert.DeserializeObject<List<PagedItems>>(responseBody);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("JSON Error: " + ex.Message);
                        Console.WriteLine("Response was: " + responseBody);
                    }
                }
                notifications = list?.Count > 0 ? list[0] : new PagedItems();
                // Example with pageSize 15 and page 3: ToPage is 45 and FromPage is 31. ToPage is
                // clamped to TotalRecord on the last page.
                ToPage = pageSize * notifications.CurrentPage;
                FromPage = ToPage - (pageSize - 1);
                ToPage = Math.Min(ToPage, notifications.TotalRecord);
                // TotalPage must hold a whole number, since int.Parse throws on the text of a
                // fractional double.
                TotalPages = int.Parse(notifications.TotalPage.ToString());
            }
        }

        /// <summary>
        /// One notification row as sent by the API; the table shows only Details, Module and
        /// DateCreated.
        /// </summary>
        public class NotificationVM
        {
            public int Id { get; set; }
            public string EmployeeId { get; set; }
            public string Details { get; set; }
            public int? IsRead { get; set; }
            public DateTime DateCreated { get; set; }
            public string Module { get; set; }
            public string ItemId { get; set; }
            public int? EmailStatus { get; set; }
        }

        /// <summary>
        /// One page of results plus paging data. This component reads Items, CurrentPage, TotalPage
        /// and TotalRecord; NextPage, PrevPage and PageSize are not read here.
        /// </summary>
        public class PagedItems
        {
            public List<NotificationVM> Items { get; set; }
            public int CurrentPage { get; set; }
            public int NextPage { get; set; }
            public int PrevPage { get; set; }
            public double TotalPage { get; set; }
            public int PageSize { get; set; }
            public int TotalRecord { get; set; }
        }

        /// <summary>
        /// Both checks use the lifted comparison, so they are false while notifications is null.
        /// CanGoNext compares the int CurrentPage with the double TotalPage.
        /// </summary>
        private bool CanGoPrev => notifications?.CurrentPage > 1;
        private bool CanGoNext => notifications?.CurrentPage < notifications?.TotalPage;

        /// <summary>
        /// Because isSort is shared, the direction alternates on each click whatever column is
        /// clicked. For example, the first click on Module sorts ascending, and a following click
        /// on DateCreated sorts descending. pageNumber is kept as it was.
        /// </summary>
        private async Task SortBy(string sortedBy)
        {
            if (isSort)
            {
                isSort = false;
                sortBy = sortedBy;
                sort = "asc";
            }
            else
            {
                isSort = true;
                sortBy = sortedBy;
                sort = "desc";
            }
            await LoadNotificationsAsync();
        }

        /// <summary>
        /// Takes the page straight from a pager button, which only offers numbers between 1 and
        /// TotalPages.
        /// </summary>
        private async Task SelectedPage(int page)
        {
            pageNumber = page;
            await LoadNotificationsAsync();
        }

        /// <summary>
        /// The guard uses the CurrentPage from the last load, so pageNumber is not advanced past
        /// the last page.
        /// </summary>
        private async Task NextPage()
        {
            if (CanGoNext)
            {
                pageNumber++;
                await LoadNotificationsAsync();
            }
        }

        /// <summary>
        /// Same guard as NextPage, keeping pageNumber from dropping below 1.
        /// </summary>
        private async Task PreviousPage()
        {
            if (CanGoPrev)
            {
                pageNumber--;
                await LoadNotificationsAsync();
            }
        }

        /// <summary>
        /// Supplies InteractiveServer as the render mode for the attribute applied to the component
        /// above.
        /// </summary>
        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
