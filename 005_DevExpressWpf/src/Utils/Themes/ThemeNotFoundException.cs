/*
 * Message-only exception that derives from NullReferenceException, so handlers for that type catch
 * it too.
 */
using System;

namespace DevExpress.Wpf.Utils.Themes {
	public class ThemeNotFoundException : NullReferenceException {
		public ThemeNotFoundException(string message) : base(message) { }
	}
}
