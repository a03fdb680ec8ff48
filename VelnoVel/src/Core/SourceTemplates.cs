/*
 * Extension methods marked Conditional on JETBRAINS_ANNOTATIONS, so every call to them is dropped
 * at compile time unless that symbol is defined. Each argnull overload hands its receiver to a
 * Check method chosen by the receiver's type, and forEach only walks a sequence.
 */
#region #using Directives

using System.Collections.Generic;
using System.Diagnostics;

#endregion

namespace VelnoVel.Core
{
	public static class SourceTemplates
	{
		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void argnull(this object x)
		{
			Check.ArgumentNotNull(x);
		}

		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void argnull(this string x)
		{
			Check.ArgumentNotNullOrEmptyString(x);
		}

		/// <summary>
		/// For a List receiver this overload is a closer match than the IEnumerable one, so lists
		/// get the collection check.
		/// </summary>
		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void argnull<T>(this List<T> x)
		{
			Check.ArgumentNotNullOrEmptyCollection(x);
		}

		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void argnull<T>(this IEnumerable<T> x)
		{
			Check.ArgumentNotNullOrEmpty(x);
		}

		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void argnull<T>(this System.Collections.ObjectModel.Collection<T> x)
		{
			Check.ArgumentNotNullOrEmptyCollection(x);
		}

		[Conditional("JETBRAINS_ANNOTATIONS")]
		public static void forEach<T>(this IEnumerable<T> x)
		{
			foreach (var r in x)
			{
			}
		}
	}
}
