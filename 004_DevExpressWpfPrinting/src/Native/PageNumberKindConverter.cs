/*
 * Extension method that maps each PageNumberKind to its PageInfo page-number format, for example
 * UpperLetters to CapitalLetters.
 */
namespace DevExpress.Wpf.Printing.Native {
	using System;
	using DevExpress.XtraPrinting;

    static class PageNumberKindConverter {
		public static PageInfo ToPageInfo(this PageNumberKind kind) {
			switch(kind) {
				case PageNumberKind.ArabicNumbers:
					return PageInfo.Number;
				case PageNumberKind.LowerLetters:
					return PageInfo.LowerLetters;
				case PageNumberKind.LowerRoman:
					return PageInfo.LowerRoman;
				case PageNumberKind.UpperLetters:
					return PageInfo.CapitalLetters;
				case PageNumberKind.UpperRoman:
					return PageInfo.UpperRoman;
				// Any other value, such as an undefined integer cast to the enum, throws
				// ArgumentException naming kind.
				default:
					throw new ArgumentException("Unexpected PageNumberKind value", "kind");
			}
		}
	}
}
