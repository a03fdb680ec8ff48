/*
 * Declares a lookup returning a named string for a given culture.
 */
using System.Globalization;
namespace VelnoVel.Resources
{
	public interface IResourceProvider
	{
		string GetString(string name, CultureInfo culture);
	}
}
