/*
 * Backs a Blazor page that lists vendors in a paged, sortable, searchable table, filtered by
 * selected business types and by an active or inactive status. Every search, page move, sort
 * click, checkbox toggle, status switch and script callback changes some fields and then calls
 * LoadVendorsAsync. That method posts one request built from those fields and replaces _items,
 * which the paging guards and the range labels read. Add, edit and duplicate only set flags on the
 * injected globalVariable. Activating or deactivating is handed to a page script, which calls back
 * through the object reference registered on first render.
 */
namespace ZalviLor.Views.Shared.Components.Vendor
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.JSInterop;
    using global::Newtonsoft.Json;

    using AuthSystem.Models; 
    using System.Net.Mail;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using ZalviLor.ViewModel;
    using Microsoft.Extensions.Options;        

    public partial class _vendor
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject] 
        private GlobalVariable globalVariable { get;set;}

        [Inject] 
        private IOptions<AppSettings> appSettings {get;set;} = default!;
        [Inject] 
        private HttpClient Http {get;set;}
        /// <summary>
        /// These are expression-bodied, so DBConn is read again on every request and any change
        /// there applies to the next call.
        /// </summary>
        string apiUrl =>AuthSystem.Manager.DBConn.HttpString;
        string ApiKey =>AuthSystem.Manager.DBConn.ApiKeyString;
        /// <summary>
        /// pageNumber is 1-based and is sent as Page; a new search or a business type toggle sets
        /// it back to 1.
        /// </summary>
        int pageNumber = 1;
        int pageSize = 12;

        /// <summary>
        /// Both stay empty until the first SortBy call and are sent unchanged inside Sorting.
        /// </summary>
        string sortBy = "";
        string sort = "";

        /// <summary>
        /// When true, the next SortBy call sorts ascending.
        /// </summary>
        bool isSort = true;

        private int TotalPages = 1;

        public bool isModalShow;

        private bool showLoading = false;
        /// <summary>
        /// viewStatus is sent as the status filter and also picks the confirmation text in
        /// DeleteVendor; VendorFilteredByStatus flips it between "Inactive" and "Active".
        /// </summary>
        string viewStatus = "Inactive";

        string confirmationMessage = "Deactivate";

        /// <summary>
        /// Reloads the current page with the current filters; it does not touch any globalVariable
        /// flag.
        /// </summary>
        private async Task CloseModal()
        {
            await LoadVendorsAsync();
            StateHasChanged();
        }

        /// <summary>
        /// Row shape read from each PagedItems.Items entry; vendorBT holds the vendor's business
        /// types.
        /// </summary>
        public class VendorModelVM
        {
            public int Id { get; set; }
            public string? VendorName {get;set;}
            public int? BusinessTypeId { get; set; }
            public string? Description { get; set; }
            public string? Services { get; set; }
            public string? WebsiteUrl { get; set; }
            public string? FeatureImg { get; set; }
            public string? Gallery { get; set; }
            public string? VendorID { get; set; }
            public string? Cno { get; set; }
            public string? Email { get; set; }
            public string? VideoUrl { get; set; }
            public string? VrUrl { get; set; }
            public string? BusinessLocationID { get; set; }
            public string? BusinessLocation { get; set; }
            public string? Address { get; set; }
            public string? VendorLogo { get; set; }
            public string? FileUrl { get; set; }
            public string? Map { get; set; }
            public int? StatusId { get; set; }
            public string? Status { get; set; }
            public DateTime? DateCreated { get; set; }

            public List<AuthSystem.Models.VendorBusinessTypeModel> vendorBT {get;set;}


        }

        /// <summary>
        /// The API answers with a list of these, and LoadVendorsAsync keeps only the first one.
        /// </summary>
        public class PagedItems
        {
            public List<VendorModelVM> Items { get; set; }
            public int CurrentPage { get; set; }
            public int NextPage { get; set; }
            public int PrevPage { get; set; }
            public double TotalPage { get; set; }
            public int PageSize { get; set; }
            public int TotalRecord { get; set; }
        }

        /// <summary>
        /// Before the first load _items is null, and a lifted comparison with null is false, so
        /// both guards stay closed; with CurrentPage 3 and TotalPage 3, CanGoNext is false.
        /// </summary>
        bool CanGoPrev => _items?.CurrentPage > 1;
        bool CanGoNext => _items?.CurrentPage < _items?.TotalPage;


        private bool isBTFilterModalShow = false;
        private List<BusinessTypeBlazorVM> _btypefilter = new List<BusinessTypeBlazorVM>();

        /// <summary>
        /// Ids of the checked business types, kept without duplicates and sent as BTids.
        /// </summary>
        private List<BTypeIdModel> bTypeId = new List<BTypeIdModel>();
        public class BTypeIdModel{
            public int Id{get;set;}
        }

        
        private void ToggleBTFilter()
        {
            isBTFilterModalShow = !isBTFilterModalShow;
        }
        /// <summary>
        /// Blazor runs OnInitialized before this, so objRef already exists. Vendors load first,
        /// then the filter options.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadVendorsAsync();
            await GetBusinessTypeList();
        }

            /// <summary>
            /// e.Value is cast straight to bool, so this expects a checkbox change event. Checking
            /// id 5 twice leaves one entry, and unchecking an id that is not in the list changes
            /// nothing; either way the list reloads from page 1.
            /// </summary>
            private async Task ToggleBTypeId(int id, ChangeEventArgs e)
        {
            bool isChecked = (bool)e.Value;

            if (isChecked)
            {
                if (!bTypeId.Any(x => x.Id == id))
                {
                    bTypeId.Add(new BTypeIdModel { Id = id });
                }
            }
            else
            {
                var item = bTypeId.FirstOrDefault(x => x.Id == id);
                if (item != null)
                {
                    bTypeId.Remove(item);
                }
            }

            pageNumber = 1;
            await LoadVendorsAsync();
        }

        /// <summary>
        /// Sets the bearer header on the shared client before the call. A thrown error, a null
        /// result or an empty list all leave _btypefilter as an empty list, so the filter then has
        /// no options.
        /// </summary>
        private async Task GetBusinessTypeList()
        {
            try
            {
                string BTypeapiUrl = apiUrl + "/api/ApiBusinessType/BusinessTypeListv2";
                Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ApiKey);

                string jsonResponse = await Http.GetStringAsync(BTypeapiUrl);

                var result = JsonConvert.DeserializeObject<List<BusinessTypeBlazorVM>>(jsonResponse);
                _btypefilter = result != null && result.Count > 0 ? result : new List<BusinessTypeBlazorVM>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error loading business type list: {ex.Message}");
                _btypefilter = new List<BusinessTypeBlazorVM>();
            }
        }

        /// <summary>
        /// Every field except Id is a string, so the JSON values are taken as text.
        /// </summary>
        public class BusinessTypeBlazorVM
        {
            public int Id { get; set; }
            public string BusinessTypeName { get; set; }
            public string Description { get; set; }
            public string DateCreated { get; set; }
            public string status { get; set; }
            public string BusinessTypeID { get; set; }
            public string ImgURL { get; set; }
            public string PromoText { get; set; }
            public string isVIP { get; set; }
        }


        private string searchValue = "";

        private PagedItems _items;

        /// <summary>
        /// Counts the loads that have started; each load keeps its own number so a stale answer can
        /// be recognised.
        /// </summary>
        private int loadCount;
        private async Task LoadVendorsAsync()
        {

            // Newtonsoft keeps these property names as written, so the body has BTids, Search,
            // viewStatus, Page, PageSize and Sorting with SortBy and SortOrder.
            var searchRequest = new
            {
                BTids = bTypeId.Select(x => new { Id = x.Id }).ToList(),
                Search = searchValue,
                viewStatus = viewStatus,
                Page = pageNumber,
                PageSize = pageSize,
                Sorting = new
                {
                    SortBy = sortBy,
                    SortOrder = sort
                }
            };

            // Starting with an empty list means a parse error falls through to an empty PagedItems
            // below.
            var list = new List<PagedItems>();
            string url = apiUrl + "/api/ApiVendor/VendorListCMS";

            // The header is set on DefaultRequestHeaders before each call, so it also applies to
            // any later request made through this client.
            Http.DefaultRequestHeaders.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ApiKey);

            var json = JsonConvert.SerializeObject(searchRequest);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            var load = ++loadCount;
            using var response = await AuthSystem.Manager.DBConn.PostAsync(Http, url, content);
            var responseContent = await response.Content.ReadAsStringAsync();

            // The answer of a load that a later one has overtaken is dropped, so the table follows
            // the newest search.
            if (load != loadCount)
            {
                return;
            }

            // On a non-success status this returns before _items is touched, so the previously
            // loaded page stays on screen; a failed first load gives the empty page.
            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine("API Error: " + responseContent);
                _items ??= new PagedItems();
                return;
            }

            // The catch only logs, and list keeps its empty value; a JSON null gives a null list,
            // which the next step also handles.
            try
            {
                list = JsonConvert.DeserializeObject<List<PagedItems>>(responseContent);
            }
            catch (Exception ex)
            {
                Console.WriteLine("JSON Error: " + ex.Message);
                Console.WriteLine("Response was: " + responseContent);
            }

            _items = list != null && list.Count > 0
                ? list[0]
                : new PagedItems();

            // Derived range for the "Showing X to Y" label. With pageSize 12 and CurrentPage 3,
            // ToPage is 36 and FromPage is 25, and ToPage stops at the total on a shorter last
            // page. An empty result leaves CurrentPage at 0, giving ToPage 0 and FromPage -11.
            ToPage = pageSize * (_items.CurrentPage);
            FromPage = ToPage -  (pageSize - 1);
            ToPage = Math.Min(ToPage, _items.TotalRecord);
            // Goes through the text form of the double; a TotalPage of 3 gives "3" and then 3.
            TotalPages = int.Parse(_items.TotalPage.ToString());
            // Called explicitly so the table re-renders when the load comes from JsFinishedSubmit
            // or another path that is not a UI event.
            StateHasChanged();

        }


        
        /// <summary>
        /// The direction flips on every call whatever the column: clicking Name gives asc, and then
        /// clicking Email gives desc.
        /// </summary>
        private async Task SortBy(string sortedBy)
        {
            if (isSort== true){
                isSort = false;
                sortBy = sortedBy;
                sort = "asc";
            }
            else{
                isSort = true;
                sortBy = sortedBy;
                sort = "desc";
            }
            
            await LoadVendorsAsync();
        }
        
        /// <summary>
        /// The page number is taken as given and reloaded without checking it against TotalPages.
        /// </summary>
        private async Task SelectedPage(int page)
        {
            pageNumber = page;
            await LoadVendorsAsync();
        }

        /// <summary>
        /// Both guards read the last loaded CurrentPage, not pageNumber.
        /// </summary>
        private async Task NextPage()
        {
            if (CanGoNext)
            {
                pageNumber++;
                await LoadVendorsAsync();
            }
        }

        private async Task PreviousPage()
        {
            if (CanGoPrev)
            {
                pageNumber--;
                await LoadVendorsAsync();
            }
        }
        

        /// <summary>
        /// Id 0 with isEditModal false marks a new vendor, EditModal sends an existing id with edit
        /// on, and DuplicateModal sends one with edit off. None of the three reloads the list.
        /// </summary>
        private async Task ShowModal()
        {
            globalVariable.Id = 0;
            globalVariable.isEditModal = false;
            globalVariable.isModalShow = true;
        }

        private async Task EditModal( int id)
        {
            globalVariable.isModalShow = true;
            globalVariable.isEditModal = true;
            globalVariable.Id = id;
        }

        private async Task DuplicateModal( int id)
        {
            globalVariable.isModalShow = true;
            globalVariable.isEditModal = false;
            globalVariable.Id = id;
        }
        
        /// <summary>
        /// A null event value leaves searchValue null, and that null is sent as Search.
        /// </summary>
        private async void search(ChangeEventArgs e)
        {
            searchValue = e.Value?.ToString(); 
            pageNumber = 1;
            await LoadVendorsAsync();
        }

        /// <summary>
        /// Only a changed value starts a load, so setting the same text again sends no request.
        /// </summary>
        public string searchText
        {
            get => searchValue;
            set
            {
                if (searchValue != value)
                {
                    searchValue = value;
                    // A new search starts at its first page, which always exists.
                    pageNumber = 1;
                    OnSearchChanged(); // trigger event
                }
            }
        }

        /// <summary>
        /// The setter calls this without awaiting it, so the property returns before the load ends.
        /// </summary>
        private async void OnSearchChanged()
        {
            Console.WriteLine("Current: " + searchValue);
            await LoadVendorsAsync();
        }



        /// <summary>
        /// While viewStatus is "Inactive" the deactivate text is used, otherwise the activate text.
        /// The id and the text go to the page script function DeleteVendor, which does the change.
        /// </summary>
        public async Task DeleteVendor( int Id)
        {
            if(viewStatus == "Inactive")
            {
                confirmationMessage = "Are you sure you want to deactivate this vendor? Linked offerings will be automatically expired. Do you want to continue?";
            }
            else
            {
                confirmationMessage = "Are you sure you want to activate this vendor?";
            }
            await JS.InvokeVoidAsync("DeleteVendor", Id, confirmationMessage);
        }

        /// <summary>
        /// Created in OnInitialized, given to the script on first render through setBlazorRef, and
        /// disposed in DisposeAsync.
        /// </summary>
        private DotNetObjectReference<_vendor> objRef;
        protected override void OnInitialized()
        {
            objRef = DotNetObjectReference.Create(this);
        }

        public async ValueTask DisposeAsync()
        {
            objRef?.Dispose();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JS.InvokeVoidAsync("setBlazorRef", objRef);
            }
        }

        /// <summary>
        /// Called by script through objRef after a submit, and reloads the list with the current
        /// filters.
        /// </summary>
        [JSInvokable]
        public async Task JsFinishedSubmit()
        {
            await LoadVendorsAsync();
        }


        /// <summary>
        /// The checkboxes are cleared in the page and the selected ids are cleared here, so the
        /// view and the request agree.
        /// </summary>
        private async Task UncheckAllCheckboxes()
        {
            // Trigger JS function to uncheck all
            await JS.InvokeVoidAsync("uncheckAllFilterBtype");

            // Clear Blazor selection
            bTypeId.Clear();

            // Reload vendors
            await LoadVendorsAsync();
        }


        /// <summary>
        /// showLoading is true for the whole wait and reload, and false again once the reload
        /// finishes.
        /// </summary>
        private async Task VendorFilteredByStatus()
        {
            showLoading = true;

            if (viewStatus == "Inactive")
            {
                viewStatus = "Active";
            }
            else{
                viewStatus = "Inactive";
            }
            // The 2000 ms wait keeps the spinner visible before the reload. The page script clicks
            // this button twice after an activate or deactivate, which toggles the status and
            // back before either reload starts, so both reloads ask for the same list.
            await Task.Delay(2000);
            await LoadVendorsAsync();

            showLoading = false;
        }


        /// <summary>
        /// Set only by LoadVendorsAsync after a successful answer, and read by the range label.
        /// </summary>
        private int FromPage;
        private int ToPage;
    }
}
