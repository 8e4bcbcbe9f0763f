namespace Pelvirio.ApplicationFramework.Models.General
{
    /// <summary>
    /// One tax of a fare: code, amount and its nature and type as the GDS gives them.
    /// </summary>
    public class Tax : BaseModel
    {
        public string Code { get; set; }
        public Money Value { get; set; }
        public string NatureType { get; set; }
        public string Type { get; set; }
        public int Number { get; set; }
        public bool ExemptedTax { get; set; }
    }
}
