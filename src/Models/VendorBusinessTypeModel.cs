namespace AuthSystem.Models
{
    /// <summary>
    /// One business type linked to a vendor (VendorModelVM.vendorBT).
    /// </summary>
    public class VendorBusinessTypeModel
    {
    }
}
