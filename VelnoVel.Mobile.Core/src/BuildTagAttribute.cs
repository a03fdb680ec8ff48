/*
 * Assembly-level attribute recording a single build stage; Tag can only hold one of the four
 * constants below.
 */
using System;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core {

	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple=false)]
	public sealed class BuildTagAttribute : Attribute
	{
		public BuildTagAttribute(string tag)
		{
			Check.ArgumentNotNullOrEmptyString (tag, "tag");
			// String equality is case-sensitive, so "beta" throws while "BETA" passes.
			if (tag != Dev && tag != Alpha && tag != Beta && tag != Rtm) {
				throw new ArgumentException ("Invalid tag specified");
			}
					
			Tag = tag;
		}

		public const string Dev = "DEV";
		public const string Beta = "BETA";
		public const string Alpha = "ALPHA";
		public const string Rtm = "RTM";

		public string Tag { get; private set; }
	}
}
