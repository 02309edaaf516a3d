namespace ZalviLor.Views.Shared.Components.Vendor
{
    using Microsoft.AspNetCore.Components;
    using Newtonsoft.Json;
    using ZalviLor.ViewModel;
    using static ZalviLor.Views.Shared.Components.Vendor._vendor;

    /// <summary>
    /// The vendor dialog: Id 0 adds a vendor, isEditModal saves onto vendor Id, and Id without
    /// isEditModal (Duplicate) saves a copy of vendor Id as a new vendor.
    /// </summary>
    public partial class _modal
    {
        [Inject]
        private GlobalVariable globalVariable { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Parameter]
        public EventCallback OnClose { get; set; }

        string apiUrl => AuthSystem.Manager.DBConn.HttpString;
        string ApiKey => AuthSystem.Manager.DBConn.ApiKeyString;

        private VendorModelVM vendor = new VendorModelVM();
        private List<BusinessTypeBlazorVM> businessTypes = new List<BusinessTypeBlazorVM>();

        protected override async Task OnInitializedAsync()
        {
            // Sets the key on the injected client itself, so both loads below and the save carry
            // it.
            Http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", ApiKey);
            businessTypes = JsonConvert.DeserializeObject<List<BusinessTypeBlazorVM>>(
                await Http.GetStringAsync(apiUrl + "/api/ApiBusinessType/BusinessTypeListv2"));
            // This is null when no business types come back. It only survives for Id 0, because
            // loading a vendor replaces the whole object.
            vendor.BusinessTypeId = businessTypes.FirstOrDefault()?.Id;
            if (globalVariable.Id != 0)
            {
                vendor = JsonConvert.DeserializeObject<VendorModelVM>(
                    await Http.GetStringAsync(apiUrl + "/api/ApiVendor/GetVendor/" + globalVariable.Id));
            }
        }

        private async Task SaveAsync()
        {
            // Only the fields listed here are sent. Id is 0 unless editing, so a duplicate posts
            // the loaded fields as a new vendor.
            var payload = new
            {
                Id = globalVariable.isEditModal ? globalVariable.Id : 0,
                vendor.VendorName,
                vendor.VendorID,
                vendor.Email,
                vendor.Cno,
                vendor.Address,
                vendor.BusinessLocation,
                vendor.BusinessTypeId,
                vendor.Description,
                vendor.Services,
                vendor.WebsiteUrl,
                vendor.VideoUrl,
                vendor.VrUrl,
                vendor.FileUrl,
                vendor.VendorLogo,
                vendor.FeatureImg
            };
            var content = new StringContent(JsonConvert.SerializeObject(payload), System.Text.Encoding.UTF8, "application/json");
            // The response is disposed unread, so Close runs on any status code. Only a thrown
            // exception skips it.
            using var response = await Http.PostAsync(apiUrl + "/api/ApiVendor/SaveVendor", content);
            await Close();
        }

        private async Task Close()
        {
            // Cleared before OnClose is raised, so OnClose handlers already see isModalShow as
            // false.
            globalVariable.isModalShow = false;
            await OnClose.InvokeAsync();
        }
    }
}
