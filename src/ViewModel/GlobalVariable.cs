namespace ZalviLor.ViewModel
{
    /// <summary>
    /// Per-circuit state shared by _vendor and its _modal dialog.
    /// </summary>
    public class GlobalVariable
    {
        public int Id { get; set; }
        public bool isEditModal { get; set; }
        public bool isModalShow { get; set; }
    }
}
