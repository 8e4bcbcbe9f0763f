using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models
{
    public abstract class BaseModel
    {
        public BaseModel()
        {
            CustomProperties = new Dictionary<string, object>();
        }
        public Dictionary<string, object> CustomProperties { get; set; }
        public string ZENMETRAError { get; set; }
        /// <summary>
        /// Success is derived only from ZENMETRAError: any non-empty error string marks the model as
        /// failed.
        /// </summary>
        public bool ZENMETRASuccess { get { return string.IsNullOrEmpty(this.ZENMETRAError); } }
        /// <summary>
        /// MemberwiseClone copies references, so the copy shares the same CustomProperties
        /// dictionary as the original.
        /// </summary>
        public virtual BaseModel ShallowCopy()
        {
            return (BaseModel)this.MemberwiseClone();
        }
    }
}
