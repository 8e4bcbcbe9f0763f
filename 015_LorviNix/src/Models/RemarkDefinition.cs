using System;
using System.Xml.Linq;

namespace LorviNix.Models
{
    /// <summary>
    /// A Definition of a Remark, which will automatically end up on the Remark Pane
    /// </summary>
    public class RemarkDefinition
    {
        /// <summary>
        /// Constructs a Remark Definition, using an XML Element
        /// </summary>
        public RemarkDefinition(XElement remarkElement)
        {

            // The DisplayName attribute is required: if it is absent, Attribute returns null and
            // reading Value throws a NullReferenceException.
            DisplayName = remarkElement.Attribute("DisplayName").Value;
            // Value joins all descendant text, so nested element text is included; only the outer
            // whitespace is trimmed.
            RemarkContents = remarkElement.Value.Trim();
        }

        /// <summary>
        /// The Name of the Remark, that will be displayed on the createdit remark pane
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The Text of the remark that will be sent.
        /// </summary>
        public string RemarkContents { get; set; }

    }
}
