/*
 * Lists the member names of the enum given as T by reflection, and throws ArgumentException when T
 * is not an enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Core;
namespace VelnoVel.Mobile.Core
{
	public class Enum<T>
	{
		public static IEnumerable<string> GetNames()
		{
			Type t = typeof(T);
			if (!ReflectionTools.IsEnum(t))
			{
				throw new ArgumentException("Type '" + t.Name + "' is not an enum");
			}
			// Enum members are static literal fields, so only those declared on the type are kept.
			return t.GetFields(ReflectionFlags.DeclaredStaticBindingFlags).Where((System.Reflection.FieldInfo field) => field.IsLiteral).Select((System.Reflection.FieldInfo field) => field.Name).ToList<string>();
		}
	}
}
