namespace LorviNix.Models
{
	/// <summary>
	/// This is a basic version of Esta Definition
	/// used by the textbox control that can be used
	/// to create custom Esta remarks
	/// </summary>
	public class ESTADefinition
	{
		/// <summary>
		/// Stores the contents as given, null included, and the property stays writable afterwards.
		/// </summary>
		public ESTADefinition(string contents)
		{
			ESTARemarks = contents;
		}

		public string ESTARemarks { get; set; }
        
	}
}
