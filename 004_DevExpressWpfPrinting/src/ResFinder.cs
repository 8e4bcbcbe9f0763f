/*
 * Contains an empty public class with no members.
 */
namespace DevExpress.Wpf.Printing {
	public class ResFinder {
	}
}
