using System;

namespace LorviNix.Models
{
    /// <summary>
    /// Used when a user selects a default Template, allows
    /// us to track in the apps main window, changing the
    /// displayname to 'Default' rather than custom. clunky
    /// but works. Sorry future self.
    /// </summary>
    public class DefaultTemplateEventArgs : EventArgs
    {
        /// <summary>
        /// Plain public field that handlers read directly. Reassigning it raises no change
        /// notification.
        /// </summary>
        public string TemplateDisplayName;

		public DefaultTemplateEventArgs(string templateDisplayName)
		{
			TemplateDisplayName = templateDisplayName;
		}
	}
}
