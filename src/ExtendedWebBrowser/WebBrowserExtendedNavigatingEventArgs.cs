using System.ComponentModel;

namespace ExtendedWebBrowser
{
	/// <summary>
	/// Provides data for the WebBrowserExtended.Navigating event.
	/// </summary>
	public class WebBrowserExtendedNavigatingEventArgs : CancelEventArgs
	{
		private string _Frame;
		private string _Url;

		#region Constructor

		/// <summary>
		/// Initialises a new instance of the WebBrowserExtendedNavigatingEventArgs class.
		/// </summary>
		/// <param name="url">The URL to which the WebBrowserExtended will navigate.</param>
		/// <param name="frame">The name of the target frame, or an empty string if none exists.</param>
		public WebBrowserExtendedNavigatingEventArgs(string url, string frame)
		{
			// Both values are stored as given and never checked. Frame is an empty string when
			// there is no target frame.
			_Url = url;
			_Frame = frame;
		}

		#endregion // Constructor

		#region Public Properties

        /// <summary>
        /// Read-only and set only through the constructor. A handler stops navigation through the
        /// inherited Cancel.
        /// </summary>
        public string Frame
        {
            get { return _Frame; }
        }

        public string Url
        {
            get { return _Url; }
        }

		#endregion // Public Properties
	}
}
