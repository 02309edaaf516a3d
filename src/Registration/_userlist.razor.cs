/*
 * Shows a paged, filterable and sortable user table by posting the current filter, search, sort
 * and page state to the user-list API and keeping the first page object it returns. The fields
 * hold that state, and each handler changes part of it and then calls GetList. GetList sends the
 * request with a bearer key, reads the reply into _list and derives the footer range and the page
 * count. A .NET object reference is created in OnInitialized and handed to script on the first
 * render, so script can call JsFinishedSubmit to reload the list after a save.
 */
using AuthSystem.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace ZalviLor.Views.Shared.Components.Registration
{
    public partial class _userlist : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private IOptions<AppSettings> appSettings { get; set; } = default!;
        [Inject] private HttpClient Http { get; set; } = default!;

        #region Lifecyle

        /// <summary>
        /// These filter values go into every request, and an empty string is sent as it stands when
        /// no choice is made.
        /// </summary>
        private string selectedCorporate = "";
        private string selectedGender = "";
        private string selectedPosition = "";
        private string selectedStatus = "";
        private string selectedVIP = "";
        private bool isFilterDisplay;
        private string searchText = "";
        /// <summary>
        /// Page numbers start at 1. The filter and search handlers reset this to 1, so a new result
        /// set is shown from its first page.
        /// </summary>
        private int pageNumber = 1;
        private int pageSize = 15;
        private string sortBy = "";
        private string sort = "";
        /// <summary>
        /// When this is true, the next SortBy call asks for ascending order. It flips on every
        /// call, whichever column was clicked.
        /// </summary>
        private bool isSort = true;
        private int TotalPages = 1;
        private int FromPage = 0;
        private int ToPage = 0;
        /// <summary>
        /// This stays null until the first GetList finishes, which is why CanGoPrev and CanGoNext
        /// use null-conditional access.
        /// </summary>
        private PagedItems _list;
        public class UserListPaginationVM
        {
            public int Id { get; set; }
            public string? Fullname { get; set; }
            public string? Username { get; set; }
            public string? Fname { get; set; }
            public string? Lname { get; set; }
            public string? Email { get; set; }
            public string? Gender { get; set; }
            public string? EmployeeID { get; set; }
            public string? Position { get; set; }
            public string? Corporatename { get; set; }
            public string? UserType { get; set; }
            public DateTime? DateCreated { get; set; }
            public string? CorporateID { get; set; }
            public string? PositionID { get; set; }
            public string? status { get; set; }
            public string? FilePath { get; set; }
            public string? isVIP { get; set; }

        }
        /// <summary>
        /// Holds one page of rows and its counts. The API replies with a JSON array of these, and
        /// only the first element is used.
        /// </summary>
        public class PagedItems
        {
            public List<UserListPaginationVM> Items { get; set; }
            public int CurrentPage { get; set; }
            public int NextPage { get; set; }
            public int PrevPage { get; set; }
            public double TotalPage { get; set; }
            public int PageSize { get; set; }
            public int TotalRecord { get; set; }
        }
        /// <summary>
        /// Each change handler stores the chosen value, returns to page 1 and reloads.
        /// </summary>
        private async void OnChangeGender(ChangeEventArgs e)
        {
            selectedGender = e.Value.ToString();
            pageNumber = 1;
            await GetList();
        }
        private async void OnChangeStatus(ChangeEventArgs e)
        {
            selectedStatus = e.Value.ToString();
            pageNumber = 1;
            await GetList();
        }
        private async void OnChangeVIP(ChangeEventArgs e)
        {
            selectedVIP = e.Value.ToString();
            pageNumber = 1;
            await GetList();
        }
        /// <summary>
        /// The base URL and the key are read from DBConn on every access, not cached here.
        /// </summary>
        private string apiUrl
        {
            get { return AuthSystem.Manager.DBConn.HttpString; }
        }
        private string ApiKey
        {
            get { return AuthSystem.Manager.DBConn.ApiKeyString; }
        }
        /// <summary>
        /// Setting this reloads only when the value actually changes. The reload is not awaited, so
        /// the setter returns before the list is refreshed.
        /// </summary>
        private string SelectedPosition
        {
            get => selectedPosition;
            set
            {
                if (selectedPosition != value)
                {
                    selectedPosition = value;
                    OnChangeCallList();
                }
            }
        }
        private string SelectedCorporate
        {
            get => selectedCorporate;
            set
            {
                if (selectedCorporate != value)
                {
                    selectedCorporate = value;
                    OnChangeCallList();
                }
            }
        }
        private async Task OnChangeCallList()
        {
            pageNumber = 1;
            await GetList();
        }
        private async void OnChangePosition(ChangeEventArgs e)
        {
            selectedPosition = e.Value.ToString();
            pageNumber = 1;
            await GetList();
        }
        /// <summary>
        /// Clears all five filters but keeps searchText, the sort and pageNumber as they are.
        /// </summary>
        private async void OnClearFilter()
        {
            selectedCorporate = "";
            selectedGender = "";
            selectedPosition = "";
            selectedStatus = "";
            selectedVIP = "";
            await GetList();
        }
        private async Task ToggleFilterModal()
        {
            if (isFilterDisplay == false)
            {
                isFilterDisplay = true;
            }
            else
            {
                isFilterDisplay = false;
            }
            StateHasChanged();
        }
        /// <summary>
        /// OnInitialized runs before this, so objRef already exists when the first load starts.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetList();
        }
        private async Task GetList()
        {
            // The property names become JSON keys. SortBy is serialized as an object with Key and
            // Value, and FilterGender is always sent empty.
            var pm = new
            {
                SearchString = searchText,
                PageNumber = pageNumber,
                PageSize = pageSize,
                SortBy = new { Key = sortBy, Value = sort },
                Corporate = selectedCorporate,
                Position = selectedPosition,
                Gender = selectedGender,
                IsVip = selectedVIP,
                Status = selectedStatus,
                FilterGender = "",
            };
            // This starts empty. If deserialization throws, it stays empty and _list becomes a
            // blank PagedItems.
            List<PagedItems>? list = new List<PagedItems>();
            var endpoint = apiUrl + "/api/ApiRegister/UserList";
            // The header is set on the injected HttpClient before every call, so it also applies
            // to other requests made through it.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ApiKey);
            var newPostJson = new StringContent(JsonConvert.SerializeObject(pm), System.Text.Encoding.UTF8, "application/json");
            using (var response = await AuthSystem.Manager.DBConn.PostAsync(Http, endpoint, newPostJson))
            {
                string apiResponse = await response.Content.ReadAsStringAsync();
                // A failed call returns before _list is set. The table keeps the previous results,
                // or shows the empty list if nothing has loaded yet.
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("API Error: " + apiResponse);
                    _list ??= new PagedItems();
                    return;
                }
                try
                {
                    list = JsonConvert.DeserializeObject<List<PagedItems>>(apiResponse);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("JSON Error: " + ex.Message);
                    Console.WriteLine("Response was: " + apiResponse);
                }
            }
            _list = list != null && list.Count > 0 ? list[0] : new PagedItems();
            // This derives the range shown in the footer. With pageSize 15 and CurrentPage 3,
            // ToPage is 45 and FromPage is 31. ToPage is capped at TotalRecord.
            ToPage = pageSize * _list.CurrentPage;
            FromPage = ToPage - (pageSize - 1);
            // For example, page 3 with TotalRecord 40 gives FromPage 31 and ToPage 45, which is
            // capped to 40.
            ToPage = Math.Min(ToPage, _list.TotalRecord);
            // TotalPage is a double and is turned into an int by parsing its string form. For
            // example, 3 becomes "3" and then 3.
            TotalPages = int.Parse(_list.TotalPage.ToString());
            StateHasChanged();
        }
        private async void search(ChangeEventArgs e)
        {
            searchText = e.Value?.ToString();
            pageNumber = 1;
            await GetList();
        }
        #region Pagination
        /// <summary>
        /// When _list is null, the comparison is false, so both buttons are disabled.
        /// </summary>
        private bool CanGoPrev => _list?.CurrentPage > 1;
        private bool CanGoNext => _list?.CurrentPage < _list?.TotalPage;
        /// <summary>
        /// The first call sorts ascending and the next call sorts descending, even if it names a
        /// different column. The page number is not reset.
        /// </summary>
        private async Task SortBy(string sortedBy)
        {
            if (isSort == true)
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
            await GetList();
        }
        /// <summary>
        /// The page is taken as given and is not checked against TotalPages.
        /// </summary>
        private async Task SelectedPage(int page)
        {
            pageNumber = page;
            await GetList();
        }
        private async Task NextPage()
        {
            if (CanGoNext)
            {
                pageNumber += 1;
                await GetList();
            }
        }
        private async Task PreviousPage()
        {
            if (CanGoPrev)
            {
                pageNumber -= 1;
                await GetList();
            }
        }
        #endregion
        /// <summary>
        /// Passes both ids to the script function of the same name, which opens the edit dialog.
        /// </summary>
        private async Task EditShowModal(string id,string corporateId) {
            await JS.InvokeVoidAsync("EditShowModal", id, corporateId);
        }
        /// <summary>
        /// Both parameters are ignored, and the script function is called with no arguments.
        /// </summary>
        async Task CorporateOnchange(string id, string corporateId) {
            await JS.InvokeVoidAsync("CorporateOnchange");
        }
        /// <summary>
        /// This is created in OnInitialized and passed to script once, in the first
        /// OnAfterRenderAsync.
        /// </summary>
        private DotNetObjectReference<_userlist> objRef;
        protected override void OnInitialized()
        {
            objRef = DotNetObjectReference.Create(this);
        }
        /// <summary>
        /// The script keeps the reference in window.blazorComponentRef and calls JsFinishedSubmit
        /// after saving a user.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await JS.InvokeVoidAsync("setBlazorRef", objRef);
            }
        }
        /// <summary>
        /// JSInvokable lets script call this method by name through the reference passed to
        /// setBlazorRef.
        /// </summary>
        [JSInvokable]
        public async Task JsFinishedSubmit()
        {
            await GetList();
        }
        #endregion
    }
}
