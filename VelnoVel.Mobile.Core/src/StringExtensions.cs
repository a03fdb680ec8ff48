using System;
using System.Linq;

namespace VelnoVel.Mobile.Core
{
	public static class StringExtensions
	{
		/// <summary>
		/// Appends a string with a delimiter as long as it isn't empty
		/// </summary>
		/// <param name="toAppend">String to be appended</param>
		/// <param name="delimiter">Delimiter to be used in append (if null, will use empty string)</param>
		/// <returns>Appended string with a delimiter in between or null if that string was empty</returns>
		public static string AppendIfNotNullOrEmpty(this string toAppend, string delimiter = null)
		{
			// The delimiter goes in front of the value, so "x".AppendIfNotNullOrEmpty(", ") gives
			// ", x". Null or empty input gives null, not the delimiter.
			if (!string.IsNullOrEmpty(toAppend))
				return (delimiter ?? string.Empty) + toAppend;
			else
				return null;
		}

		/// <summary>
		/// This is a case-insensitive substring test that treats null as empty, so a null or empty
		/// target always matches.
		/// </summary>
		public static bool Match(this string source, string target)
		{
			var searchsource = string.IsNullOrEmpty(source) ? string.Empty : source.ToLower();
			var searchtarget = string.IsNullOrEmpty(target) ? string.Empty : target.ToLower();
			return searchsource.Contains(searchtarget);
		}

	}
}
