using System;
using System.Net;

namespace ZALVITIX.Mobile.Networking
{
	/// <summary>
	/// Extend WebClient to handle a timeout threshold on requesting web calls
	/// </summary>
	public class WebClientWithTimeout : WebClient
	{
		private int _timeout;

		/// <summary>
		/// Handle a timeout threshold on requesting web calls
		/// </summary>
		public WebClientWithTimeout(int timeout)
		{
			_timeout = timeout;
		}

		/// <summary>
		/// Handle a timeout threshold on requesting web calls extend of WebClient
		/// </summary>
		public WebClientWithTimeout()
		{
		}

		public int TimeoutMs
		{
			get
			{
				return _timeout;
			}
		}

		/// Override webRequest to handle timeout setting for a given link
		/// <param name="address"></param>
		/// <returns></returns>
		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			// The parameterless constructor leaves _timeout at 0, in which case the request keeps its
			// default timeout.
			if (_timeout != 0)
				request.Timeout = _timeout;
			return request;
		}
	}
}
