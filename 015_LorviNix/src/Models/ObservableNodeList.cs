using System.Collections.ObjectModel;
using System.Text;

namespace LorviNix.Models
{
    /// <summary>
    /// A collection of our <see cref="OutputOption"/> iteams that represents
    /// the custom remark structure. Using <see cref="ObservableCollection{T}"/>
    /// so that changes in the object are reported to the
    /// consumers via events, and also used in binding the WPF interface
    /// elements to it.
    /// </summary>
    public class ObservableNodeList : ObservableCollection<OutputOption>
    {
        public ObservableNodeList() : base()
        {
        }

		/// <summary>
		/// Joins the ShortTitle of each selected item in collection order. Selected A and C give
		/// "A,C", and none selected gives "".
		/// </summary>
		public override string ToString()
		{
			var retVal = new StringBuilder();

			foreach (var currOpt in Items)
			{
				if (currOpt.IsSelected)
				{
					retVal.Append(currOpt.ShortTitle);
					retVal.Append(",");
				}
			}

			return (retVal.ToString().TrimEnd(','));
		}
	}
}
