/*
 * Loads one page of offerings from a remote API and keeps the paging, sorting and search state
 * that shapes each request. The search, sort and paging handlers each change that state and then
 * call LoadTablesAsync, which posts the state as JSON, keeps only the newest answer and works out
 * the "Showing X to Y" range. Modal, submit and delete actions go to named JavaScript functions.
 * After the first render, the component hands JavaScript a reference to itself so that
 * JsFinishedSubmit can trigger a reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using System.Net.Http.Headers;
using System.Text;
using AuthSystem.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using System.Net.Http;
using Newtonsoft.Json;

using Microsoft.AspNetCore.Components.Rendering;

namespace ZalviLor.Views.Shared.Components.Offering
{
    public partial class _offering : ComponentBase
    {
        /// <summary>
        /// Both values are read from the shared static configuration each time they are used.
        /// </summary>
        private string apiUrl => AuthSystem.Manager.DBConn.HttpString;
        private string ApiKey => AuthSystem.Manager.DBConn.ApiKeyString;

        /// <summary>
        /// Blazor runs OnInitialized first, so the first load uses the defaults: page 1, 12 rows,
        /// no sort and an empty search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadTablesAsync();
        }


        private int pageNumber =  1;
        private int pageSize = 12;
        private string sortBy = "";
        /// <summary>
        /// An empty sortBy and sort ask for no ordering. While isSort is true, the next header
        /// click sorts ascending.
        /// </summary>
        private string sort = "";
        private bool isSort = true;
        private int FromPage;
        private int ToPage;
        private int TotalPages =1;
        private string searchValue = "";
        private PagedItems offerings;
        private DotNetObjectReference<_offering> objRef;
        /// <summary>
        /// Each load gets a number from this counter, so an older request can tell that it has been
        /// overtaken.
        /// </summary>
        private int loadCount;
        private async Task LoadTablesAsync()
        {

            // Newtonsoft names the JSON keys after these members, for example
            // {"searchValue":"","pageNumber":1,"pageSize":12,"sort":{"sortBy":"","sort":""}}.
            var payload = new
            {
                searchValue,
 
                pageNumber,
                pageSize,
                sort = new { sortBy = sortBy, sort = sort }
            };
            List<PagedItems>? result = new List<PagedItems>();
            var url = apiUrl + "/api/ApiOffering/CMSOfferingListV2";

            // The header is set on the client's default headers, so it also applies to every later
            // request through this client.
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ApiKey);

            var content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            // The counter is raised before the await. A load that starts while this one waits
            // raises it again, which makes the check below fail for this one.
            var load = ++loadCount;
            using var response = await AuthSystem.Manager.DBConn.PostAsync(Http, url, content);
            var responseString = await response.Content.ReadAsStringAsync();
            // The answer of a load that a later one has overtaken is dropped, so the table follows
            // the newest search.
            if (load != loadCount)
            {
                return;
            }
            // On a non-success status the method returns before touching offerings, so the
            // previous page stays on screen, or the empty page on first load.
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("API Error: " + responseString);
                offerings ??= new PagedItems();
                return;
            }

            try
            {
                // The body is expected to be a JSON array, and only its first element is used. If
                // parsing throws, result keeps its initial empty list. If the body is the literal
                // null, result becomes null.
                result = JsonConvert.DeserializeObject<List<PagedItems>>(responseString);
            }
            catch (Exception ex)
            {
                Console.WriteLine("JSON Error: " + ex.Message);
                Console.WriteLine("Response was: " + responseString);
            }
            // An empty PagedItems has CurrentPage 0 and TotalRecord 0. That gives ToPage 0 and
            // FromPage -11.
            offerings = result != null && result.Count > 0 ? result[0] : new PagedItems();
            // Worked example with pageSize 12 and CurrentPage 3: ToPage = 36 and FromPage = 36 -
            // 11 = 25, giving "Showing 25 to 36", or to the total on a shorter last page.
            ToPage = pageSize * offerings.CurrentPage;
       
            FromPage = ToPage - (pageSize - 1);
            // With 30 records, page 3 gives the range 25 to 30.
            ToPage = Math.Min(ToPage, offerings.TotalRecord);
            // The value goes through its string form. For example, 3.0 prints as "3" and parses to
            // 3, while a fractional value would make int.Parse throw.
            TotalPages = int.Parse(offerings.TotalPage.ToString());
            // The render is requested explicitly because this method is also reached from async
            // void handlers and from the JavaScript callback.
            StateHasChanged();
        }

        /// <summary>
        /// Newtonsoft fills each row from the response by property name.
        /// </summary>
        public class OfferingVM
        {
            public int Id { get; set; }
            public string VendorName { get; set; }
            public string VendorID { get; set; }
            public string MembershipName { get; set; }
            public string MembershipID { get; set; }
            public string BusinessTypeName { get; set; }
            public string BusinessTypeID { get; set; }
            public string PrivilegeID { get; set; }
            public string OfferingName { get; set; }
            public string OfferingID { get; set; }
            public string PromoDesc { get; set; }
            public string PromoReleaseText { get; set; }
            public DateTime? DateCreated { get; set; }
            public string ImgUrl { get; set; }
            public string Status { get; set; }
            public string URL { get; set; }
            public string Offerdays { get; set; }
            public string StartDateTime { get; set; }
            public string EndDateTime { get; set; }
            public string FromTime { get; set; }
            public string ToTime { get; set; }
            public string? isExpired { get; set; }

        }
        public class PagedItems
        {
            public List<OfferingVM> Items { get; set; }
            public int CurrentPage { get; set; }
            public int NextPage { get; set; }
            public int PrevPage { get; set; }
            public double TotalPage { get; set; }
            public int PageSize { get; set; }
            public int TotalRecord { get; set; }

        }
        /// <summary>
        /// Before the first load finishes, offerings is null, the lifted comparison yields false,
        /// and both buttons stay disabled.
        /// </summary>
        private bool CanGoPrev => offerings?.CurrentPage > 1;
        /// <summary>
        /// When CurrentPage is 3 and TotalPage is 3, this is false.
        /// </summary>
        private bool CanGoNext => offerings?.CurrentPage < offerings?.TotalPage;

        /// <summary>
        /// One flag is shared by all columns. Clicking column A and then column B sorts A ascending
        /// and then B descending. The current page is kept.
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
            await LoadTablesAsync();
        }
        /// <summary>
        /// The requested page is sent to the API as given, without a range check here.
        /// </summary>
        private async Task SelectedPage(int page)
        {
            pageNumber = page;
            await LoadTablesAsync();
        }
        /// <summary>
        /// The guard reads the page the server returned, but the increment is applied to the local
        /// pageNumber.
        /// </summary>
        private async Task NextPage()
        {
            if (CanGoNext)
            {
                pageNumber = pageNumber + 1;
                await LoadTablesAsync();
            }
        }

        private async Task PreviousPage()
        {
            if (CanGoPrev)
            {
                pageNumber = pageNumber - 1;
                await LoadTablesAsync();
            }
        }

        /// <summary>
        /// Each call runs a global JavaScript function by name, and arguments are passed in the
        /// order listed.
        /// </summary>
        private async Task ShowModal()
        {
            await JS.InvokeVoidAsync("ShowModal");
        }
        private async Task SubmitForm()
        {
            await JS.InvokeVoidAsync("SubmitForm");
        }
        private async Task EditShowModal(string id, string btypeid, string edt, string ft, string imageUrl, string mid, string odays, string pdesc, string oname, string sdtime, string ttime, string vid, string url)
        {
          
            await JS.InvokeVoidAsync("EditShowModal", id, btypeid, edt, ft, imageUrl, mid, odays, pdesc, oname, sdtime, ttime, vid, url);
        }
         private async Task DeleteRow(string id)
        {
            await JS.InvokeVoidAsync("DeleteRow", id);
        }
        /// <summary>
        /// The reference exists before the first render, which is where it is handed to JavaScript.
        /// </summary>
        protected override void OnInitialized()
        {
            objRef = DotNetObjectReference.Create(this);
        }
        public async ValueTask DisposeAsync()
        {
            // After disposal, JavaScript can no longer call back into this instance.
            objRef?.Dispose();

        }
        /// <summary>
        /// JavaScript interop is called here, once, after the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JS.InvokeVoidAsync("setBlazorRef", objRef);
            }
        }
        /// <summary>
        /// JavaScript calls this after its form submit. It reloads with the current page, search
        /// and sort.
        /// </summary>
        [JSInvokable]
        public async Task JsFinishedSubmit()
        {
            await LoadTablesAsync();
        }

        /// <summary>
        /// A null event value leaves searchValue null, which the payload then sends as null.
        /// </summary>
        private async void search(ChangeEventArgs e)
        {
            searchValue = e.Value?.ToString();
            pageNumber = 1;
            await LoadTablesAsync();
        }
        /// <summary>
        /// The setter starts the reload without waiting for it, so it returns before the table
        /// updates. Overlapping loads are resolved by the load counter.
        /// </summary>
        public string? searchText
        {
            get => searchValue;
            set
            {
                // A reload is skipped when the value did not change. A new search starts at its
                // first page, which always exists.
                if (searchValue != value)
                {
                    searchValue = value;
                    pageNumber = 1;
                    OnSearchChanged(); // Call the method when the value changes
                }
            }
        }
        /// <summary>
        /// The current search is logged before reloading.
        /// </summary>
        private async void OnSearchChanged()
        {
            Console.WriteLine("Current: " + searchValue);

            await LoadTablesAsync();
        }
        
    }
}
