using System;
using System.Net;

namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// Helpers for the update check's HTTP request.
	/// </summary>
	internal class HttpUtil
	{
		/// <summary>
		/// Form-URL-encodes a value (application/x-www-form-urlencoded): a space becomes "+" and
		/// reserved characters become %XX.
		/// </summary>
		/// <param name="value">Value to be encoded</param>
		/// <returns>Encoded value</returns>
		public static string encode(string value)
		{
			return WebUtility.UrlEncode(value);
		}
	}
}
