/*
 * Shows a searchable, sortable, paged table of QR trail records, fetched by POSTing the current
 * search text, page number, page size and sort to the audit-trail API. Each user action first
 * updates those request fields and then calls GetList. These actions are a search change, a header
 * click, a page button, or Previous/Next. GetList stores the first page object of the response in
 * _list, derives the shown range and page count from it, and forces a re-render. BuildRenderTree
 * reads only _list and those derived counters, and shows "Loading..." until the first response is
 * stored.
 */
using AuthSystem.Manager;
using AuthSystem.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;

namespace ZalviLor.Views.Shared.Components
{
    /// <summary>
    /// Asks for interactive server rendering; the onclick, onchange and oninput handlers below only
    /// fire in an interactive render mode.
    /// </summary>
    [InteractiveServerRenderMode]
    public class _qr : ComponentBase
    {
        /// <summary>
        /// Request state serialized on every GetList call; pageSize also drives the From/To range
        /// arithmetic.
        /// </summary>
        private string searchText = "";
        private int pageNumber = 1;
        private int pageSize = 15;
        /// <summary>
        /// Both sort fields stay empty until a header is clicked; isSort decides which direction
        /// the next click sends.
        /// </summary>
        private string sortBy = "";
        private string sort = "";
        private bool isSort = true;
        /// <summary>
        /// Derived from each response in GetList and only read while rendering.
        /// </summary>
        private int FromPage { get; set; }
        private int ToPage { get; set; }
        private int TotalPages { get; set; } = 1;
        [Inject]
        private IOptions<AppSettings> appSettings { get; set; }

        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// Read from DBConn on every access, so each request uses the values current at that
        /// moment.
        /// </summary>
        private string apiUrl => DBConn.HttpString;
        private string ApiKey => DBConn.ApiKeyString;
        /// <summary>
        /// Null until the first response is handled; BuildRenderTree renders "Loading..." while it
        /// is null.
        /// </summary>
        private PagedItems _list;

        /// <summary>
        /// The same icon markup goes into every header and does not change with the sort direction.
        /// </summary>
        private const string SortIcon = "<div style=\"float: right; height: 100%;display: flex;align-items: center;\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\" viewBox=\"0 0 24 24\"><path fill=\"none\" stroke=\"currentColor\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"1.5\" d=\"M11 10h7m-7 4h5m-5 4h3M11 6h10M7 18.813C6.607 19.255 5.56 21 5 21m-2-2.187C3.393 19.255 4.44 21 5 21m0 0v-6M3 5.188C3.393 4.745 4.44 3 5 3m2 2.188C6.607 4.745 5.56 3 5 3m0 0v6\" color=\"currentColor\"></path></svg></div>";

        /// <summary>
        /// One list drives both the header row and each body row, so cell order matches header
        /// order; Field is the name sent as sortBy when that header is clicked. Id, ISOCode,
        /// MetroCode and PostalCode of QrTrailVM have no column.
        /// </summary>
        private static readonly (string Field, string Label, Func<QrTrailVM, object> Value)[] Columns =
        {
            ("EmployeeID", "Employee ID", r => r.EmployeeID),
            ("Fullname", "Fullname", r => r.Fullname),
            ("Country", "Country", r => r.Country),
            ("City", "City", r => r.City),
            ("Region", "Region", r => r.Region),
            ("AreaCode", "Area Code", r => r.AreaCode),
            ("IPAddres", "IP Addres", r => r.IPAddres),
            ("Longtitude", "Longtitude", r => r.Longtitude),
            ("Latitude", "Latitude", r => r.Latitude),
            ("TimeZone", "Time Zone", r => r.TimeZone),
            ("ZipCode", "Zip Code", r => r.ZipCode),
            ("DateCreated", "DateCreated", r => r.DateCreated),
        };

        /// <summary>
        /// One record as deserialized from the response items; every property is nullable.
        /// </summary>
        public class QrTrailVM
        {
            public int? Id { get; set; }
            public string? EmployeeID { get; set; }
            public string? Longtitude { get; set; }
            public string? Latitude { get; set; }
            public string? IPAddres { get; set; }
            public string? Region { get; set; }
            public string? Country { get; set; }
            public string? City { get; set; }
            public string? AreaCode { get; set; }
            public string? ZipCode { get; set; }
            public string? ISOCode { get; set; }
            public string? MetroCode { get; set; }
            public string? TimeZone { get; set; }
            public DateTime? DateCreated { get; set; }
            public string? PostalCode { get; set; }
            public string? Fullname { get; set; }
        }
        /// <summary>
        /// Shape of each element of the JSON array the API returns; TotalPage is a double and is
        /// turned into the integer TotalPages in GetList.
        /// </summary>
        public class PagedItems
        {
            public List<QrTrailVM> Items { get; set; }
            public int CurrentPage { get; set; }
            public int NextPage { get; set; }
            public int PrevPage { get; set; }
            public double TotalPage { get; set; }
            public int PageSize { get; set; }
            public int TotalRecord { get; set; }   
        }

        /// <summary>
        /// Draws a search box, then either a loading note or the table, then a pager with a range
        /// summary, Previous/Next buttons and page links. Sequence numbers are fixed per source
        /// position so the diff can match frames between renders; loops reuse the same numbers on
        /// every iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "color: var(--dark);display: flex;width: 100%;justify-content: end; position: relative; gap: 5px; padding-right: 20px;");
            builder.AddMarkupContent(2, "<label for=\"search\">Search:</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "style", "padding: 8px;border-radius: 8px;");
            // onchange fires when the field loses focus or Enter is pressed and starts a new
            // fetch, while the oninput binder below keeps searchText current on each keystroke;
            // SetUpdatesAttributeName marks value as the attribute that binder writes.
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, search));
            builder.AddAttribute(6, "value", BindConverter.FormatValue(searchText));
            builder.AddAttribute(7, "oninput", EventCallback.Factory.CreateBinder(this, value => searchText = value, searchText));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "id", "register-table_wrapper");
            builder.AddAttribute(10, "class", "dataTables_wrapper no-footer");
            builder.AddAttribute(11, "style", "width:100%");
            if (_list == null)
            {
                builder.AddMarkupContent(12, "<p><em>Loading...</em></p>");
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "table-holder");
                builder.AddAttribute(15, "style", "overflow: auto;padding: 20px;");
                builder.OpenElement(16, "table");
                builder.AddAttribute(17, "id");
                builder.AddAttribute(18, "class", "myTableMedium");

                builder.OpenElement(19, "thead");
                builder.OpenElement(20, "tr");
                foreach (var column in Columns)
                {
                    builder.OpenElement(21, "th");
                    // foreach gives each iteration its own column variable, so each header's
                    // lambda sorts by its own field.
                    builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortBy(column.Field)));
                    builder.AddAttribute(23, "style", "cursor: pointer;padding: 0 25px 0 0;");
                    builder.AddMarkupContent(24, "<span style=\"float: left; height: 100%;display: flex;align-items: center;\">" + column.Label + "</span>");
                    builder.AddMarkupContent(25, SortIcon);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(26, "tbody");
                // The empty placeholder created after a failed or unparsable response also has
                // TotalRecord 0, so its null Items list is never iterated.
                if (_list?.TotalRecord == 0)
                {
                    builder.AddMarkupContent(27, "<tr>No Record Found!</tr>");
                }
                else
                {
                    foreach (var row in _list?.Items)
                    {
                        builder.OpenElement(28, "tr");
                        foreach (var column in Columns)
                        {
                            builder.OpenElement(29, "td");
                            // The column accessor picks the value from the row and AddContent
                            // writes its text; a null value leaves the cell empty.
                            builder.AddContent(30, column.Value(row));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(31, "div");
                // With no records the summary and pager block gets the d-none class.
                builder.AddAttribute(32, "class", _list.TotalRecord == 0 ? "d-none" : "d-flex justify-content-end align-items-center gap-3 mt-3 p-3 bg-danger");
                builder.AddAttribute(33, "style", "display: flex; justify-content: space-between; width: 100%; padding: 50px");
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "style", "width: 100%;");
                builder.OpenElement(36, "span");
                builder.AddContent(37, $"Showing {FromPage} to {ToPage}  of {_list.TotalRecord} entries");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "style", "gap: 8px;");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "d-flex justify-content-end align-items-center gap-3 mt-3 p-3 bg-danger");
                builder.AddAttribute(42, "style", "justify-content: end; display: flex; width: 100%; gap: 10px;");

                builder.OpenElement(43, "button");
                builder.AddAttribute(44, "class", "btn btn-secondary");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
                // Blazor leaves out a boolean attribute whose value is false, so the button is
                // enabled exactly when CanGoPrev is true.
                builder.AddAttribute(46, "disabled", !CanGoPrev);
                builder.AddContent(47, "Previous");
                builder.CloseElement();

                // The region gives RenderPageLinks its own sequence-number space, so its numbers 0
                // to 11 cannot clash with the numbers used here.
                builder.OpenRegion(48);
                RenderPageLinks(builder);
                builder.CloseRegion();

                builder.OpenElement(49, "button");
                builder.AddAttribute(50, "class", "btn btn-secondary");
                builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
                builder.AddAttribute(52, "disabled", !CanGoNext);
                builder.AddContent(53, "Next");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "style", "display:flex; flex-direction: column; justify-content: center;");
                builder.OpenElement(56, "span");
                builder.AddAttribute(57, "style", "margin-top: 10px;text-align: center;");
                builder.AddContent(58, $"Page {_list.CurrentPage} of {_list.TotalPage}");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Shows every page when there are five or fewer. Otherwise it shows the first and last
        /// page plus a window near the current page, with "..." marking gaps. For 20 pages: current
        /// 3 gives 1 2 3 4 5 ... 20, current 8 gives 1 ... 6 7 8 9 10 ... 20, and current 16 gives
        /// 1 ... 14 through 20.
        /// </summary>
        private void RenderPageLinks(RenderTreeBuilder builder)
        {
            if (TotalPages <= 5)
            {
                for (int page = 1; page <= TotalPages; page++)
                {
                    RenderPageButton(builder, 0, page);
                }
            }
            else if (_list.CurrentPage < 5)
            {
                for (int page = 1; page <= 5; page++)
                {
                    RenderPageButton(builder, 1, page);
                }
                builder.AddMarkupContent(2, "<span>...</span>");
                RenderPageButton(builder, 3, TotalPages);
            }
            else if (_list.CurrentPage < TotalPages - 5)
            {
                RenderPageButton(builder, 4, 1);
                builder.AddMarkupContent(5, "<span>...</span>");
                for (int page = _list.CurrentPage - 2; page <= _list.CurrentPage + 2; page++)
                {
                    RenderPageButton(builder, 6, page);
                }
                builder.AddMarkupContent(7, "<span>...</span>");
                RenderPageButton(builder, 8, TotalPages);
            }
            else
            {
                RenderPageButton(builder, 9, 1);
                builder.AddMarkupContent(10, "<span>...</span>");
                for (int page = _list.CurrentPage - 2; page <= TotalPages; page++)
                {
                    RenderPageButton(builder, 11, page);
                }
            }
        }

        /// <summary>
        /// Wrapping each button in a region keyed by the caller's sequence keeps its inner numbers
        /// 0 to 3 local to that button.
        /// </summary>
        private void RenderPageButton(RenderTreeBuilder builder, int sequence, int page)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "value", page);
            // The lambda captures the parameter page, a separate variable per call, so each button
            // keeps its own number. Capturing a for-loop variable directly would give every button
            // the loop's final value.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedPage(page)));
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            await GetList();
        }
        /// <summary>
        /// The anonymous object serializes as searchText, pageNumber, pageSize and a nested sorting
        /// object holding sortBy and sort.
        /// </summary>
        private async Task GetList()
        {
            var parameters = new
            {
                searchText = this.searchText,
                pageNumber = this.pageNumber,
                pageSize = this.pageSize,
                sorting = new { sortBy, sort }
            };
            // Remains this empty list when deserialization throws.
            var list = new List<PagedItems>();
            var url = apiUrl + "/api/ApiAuditTrail/QRTrailList";
            // DefaultRequestHeaders apply to every request sent through this HttpClient instance,
            // so the header is set on the injected client before each post.
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ApiKey);
            var jsonContent = new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json");
            using (var response = await AuthSystem.Manager.DBConn.PostAsync(Http, url, jsonContent))
            {
                // The body is read before the status check so error responses can be logged with
                // their content.
                string jsonData = await response.Content.ReadAsStringAsync();


                // On a non-success status _list keeps its previous value and the view does not
                // update; a failed first load gives the empty list, so the page leaves "Loading...".
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("API Error: " + jsonData);
                    _list ??= new PagedItems();
                    return;
                }

                try
                {
                    list = JsonConvert.DeserializeObject<List<PagedItems>>(jsonData);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("JSON Error: " + ex.Message);
                    Console.WriteLine("Response was: " + jsonData);
                }
            }
            // The backend answers with a list of page objects and only the first is used; on a
            // parse error or an empty list this becomes an empty PagedItems, so the table renders
            // with zero records instead of staying on "Loading...".
            this._list = list?.Count > 0 ? list[0] : new PagedItems();
            // The range shown is derived from the page size: on page 3 with 15 per page, FromPage
            // is 31 and ToPage is 45, or the total when the last page holds fewer rows.
            ToPage = pageSize * _list.CurrentPage;
            FromPage = ToPage - (pageSize - 1);
            ToPage = Math.Min(ToPage, _list.TotalRecord);
            // The double goes through its string form; a whole value such as 3.0 formats as "3"
            // and parses to 3.
            TotalPages = int.Parse(_list.TotalPage.ToString());
            // search is async void and is wrapped as a plain action, so the render that follows
            // its event happens before this fetch finishes. This explicit call is what shows
            // search results. For the Task-returning handlers, the event callback also re-renders
            // after they complete.
            StateHasChanged();
        }
        /// <summary>
        /// e.Value holds the field's final text and may be null, in which case null becomes the
        /// searchText sent.
        /// </summary>
        private async void search(ChangeEventArgs e)
        {
            searchText = e.Value?.ToString();
            // A new search starts at its first page, which always exists.
            pageNumber = 1;
            await GetList();
        }
        /// <summary>
        /// Uses the page the server reported; the lifted comparison is false when no list is
        /// loaded.
        /// </summary>
        private bool CanGoPrev => _list?.CurrentPage > 1;
        /// <summary>
        /// CurrentPage is compared with the double TotalPage; with no list loaded the comparison is
        /// false.
        /// </summary>
        private bool CanGoNext => _list?.CurrentPage < _list?.TotalPage;
        /// <summary>
        /// A single isSort flag is shared by all columns, so clicks alternate asc and desc whatever
        /// the column. If a City click sent asc, the next click on Country sends desc. pageNumber
        /// is kept, so a sort refetches the current page.
        /// </summary>
        private async Task SortBy(string sortedBy)
        {
            if (isSort) { isSort = false; sortBy = sortedBy; sort = "asc"; }
            else { isSort = true; sortBy = sortedBy; sort = "desc"; }
            await GetList();
        }
        /// <summary>
        /// Requests the clicked page number as given by its button.
        /// </summary>
        private async Task SelectedPage(int page)
        {
            pageNumber = page;
            await GetList();
        }

        /// <summary>
        /// Repeats the disabled-state test, since CanGoNext compares the server's CurrentPage;
        /// pageNumber then steps by one from the last requested value.
        /// </summary>
        private async Task NextPage()
        {
            if (CanGoNext)
            {
                pageNumber++;
                await GetList();
            }
        }
        /// <summary>
        /// CanGoPrev needs CurrentPage above 1, so this never asks for a page below the first.
        /// </summary>
        private async Task PreviousPage()
        {
            if (CanGoPrev)
            {
                pageNumber--;
                await GetList();
            }
        }

        /// <summary>
        /// Attribute type whose Mode is InteractiveServer; applying it to a component selects that
        /// render mode.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
        }
    }
}
