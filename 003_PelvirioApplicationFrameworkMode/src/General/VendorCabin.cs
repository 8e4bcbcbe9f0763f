namespace Pelvirio.ApplicationFramework.Models.General
{
    /// <summary>
    /// The cabin a vendor's booking class belongs to.
    /// </summary>
    public class VendorCabin : BaseModel
    {
        public string Cabin { get; set; }
    }
}
