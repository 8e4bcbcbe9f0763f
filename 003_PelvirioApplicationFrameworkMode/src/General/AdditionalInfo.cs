namespace Pelvirio.ApplicationFramework.Models.General
{
    /// <summary>
    /// Class to hold additional data in key value pair form
    /// </summary>
    public class AdditionalInfo : BaseModel
    {
        /// <summary>
        /// Id keys the Data string; error state and CustomProperties come from BaseModel.
        /// </summary>
        public string Id { get; set; }
        public string Data { get; set; }
    }
}
