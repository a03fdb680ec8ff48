/*
 * Converts single hexadecimal characters to their values using a lookup table built once from 0-9
 * and a-f.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// ReSharper disable All

// ReSharper disable InconsistentNaming

namespace VelnoVel.Mobile.Core {
	static class UriHex
	{
		public static int FromHex(char digit)
		{
			if (!IsHexDigit(digit))
			{
				throw new ArgumentOutOfRangeException("digit");
			}
			// Lowercasing makes case irrelevant, so 'B' and 'b' both give 11; any other character
			// was already rejected above.
			return UriHex.hexDigits[char.ToLowerInvariant(digit)];
		}

		private static readonly Dictionary<char, int> hexDigits = (from c in new char[]
		{
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
		}
		select c).Zip(Enumerable.Range(0, 16), (c, i) => new
		{
			c = c,
			i = i
		}).ToDictionary(k => k.c, v => v.i);

		public static bool IsHexDigit(char c)
		{
			return UriHex.hexDigits.ContainsKey(char.ToLowerInvariant(c));
		}
	}
}
