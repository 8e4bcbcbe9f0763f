namespace LorviNix.Models
{
	/// <summary>
	/// This class is used to describe visibility logic, of certain
	/// parts of the app, whilst providing sensible defaults for
	/// some of the elements.
	/// </summary>
	public class InterfaceDisplayOptions
	{
		/// <summary>
		/// Every element starts visible except the save-location field. The From, CC, BCC, header
		/// and footer flags also decide whether EmailFunctions uses those values, so a hidden field
		/// is ignored even if it holds text.
		/// </summary>
		private bool _emailFromVisible = true;
		private bool _emailCCVisible = true;
		private bool _emailBCCVisible = true;
		private bool _remarkSelectorVisible = true;
		private bool _estaSelectorVisible = true;
		private bool _emailHeaderVisible = true;
		private bool _emailFooterVisible = true;
		private bool _agentNameVisible = true;
		private bool _timeformatVisible = true;
		/// <summary>
		/// Off by default, unlike the rest.
		/// </summary>
		private bool _fileSaveLocationVisible = false;

        /// <summary>
        /// When true, from email and label are visible
        /// on the main screen
        /// </summary>
        public bool EmailFromVisible
		{
			get { return _emailFromVisible; }
			set { _emailFromVisible = value; }
		}

		/// <summary>
		/// When true, CC email text area
		/// and label is visible on the main screen
		/// </summary>
		public bool EmailCCVisible
		{
			get { return _emailCCVisible; }
			set { _emailCCVisible = value; }
		}

        /// <summary>
        /// When true, BCC email text area
        /// and label is visible on the main screen
        /// </summary>
        public bool EmailBCCVisible
		{
			get { return _emailBCCVisible; }
			set { _emailBCCVisible = value; }
		}

		/// <summary>
		/// When false, the button and count number
		/// label is hidden/visible on the UI
		/// </summary>
		public bool RemarkSelectorVisible
		{
			get { return _remarkSelectorVisible; }
			set { _remarkSelectorVisible = value; }
		}

        /// <summary>
        /// When false, the Esta selector button
        /// and associated number is hidden from view
        /// on the UI
        /// </summary>
        public bool EstaSelectorVisible
		{
			get { return _estaSelectorVisible; }
			set { _estaSelectorVisible = value; }
		}

		/// <summary>
		/// When true, email header text area and label
		/// are shown on the UI
		/// </summary>
		public bool EmailHeaderVisible
		{
			get { return _emailHeaderVisible; }
			set { _emailHeaderVisible = value; }
		}

        /// <summary>
        /// When true, email footer text area and label are
        /// visible in the main UI
        /// </summary>
        public bool EmailFooterVisible
		{
			get { return _emailFooterVisible; }
			set { _emailFooterVisible = value; }
		}

		/// <summary>
		/// When true, Agent name and flags is shown
		/// on the UI
		/// </summary>
		public bool AgentNameVisible
		{
			get { return _agentNameVisible; }
			set { _agentNameVisible = value; }
		}

		public bool TimeFormatVisible
		{
			get { return _timeformatVisible; }
			set { _timeformatVisible = value; }
		}

		public bool FileSaveLocationVisible
		{
			get { return _fileSaveLocationVisible; }
			set { _fileSaveLocationVisible = value; }
		}
	}
}
