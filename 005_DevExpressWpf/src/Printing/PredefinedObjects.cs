/*
 * Print target kinds and page-number formats, with aliases sharing values: Container equals Panel
 * (2) and CheckBox equals Boolean (4).
 */
namespace DevExpress.Wpf.Printing {
	public enum TargetType { None, Text, Panel, Image, Boolean, PageNumber, Container = Panel, CheckBox = Boolean }
	/// <summary>
	/// ArabicNumbers, LowerRoman and UpperRoman alias earlier members, so LowerLetters continues
	/// from UpperRoman (4) as 5, and UpperLetters is 6.
	/// </summary>
	public enum PageNumberKind { None, Number, NumberOfTotal, RomanLowNumber, RomanHiNumber, ArabicNumbers = Number, LowerRoman = RomanLowNumber, UpperRoman = RomanHiNumber, LowerLetters, UpperLetters }
}
