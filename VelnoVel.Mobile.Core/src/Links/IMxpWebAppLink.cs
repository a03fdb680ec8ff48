namespace VelnoVel.Mobile.Core.Links
{
    using System.Collections.Generic;

    /// <summary>
    /// App link for web URLs, adding an action, a host and string parameters.
    /// </summary>
    public interface IMxpWebAppLink : IMxpAppLink
	{
		string Action { get; }
		string Host { get; }
		IDictionary<string, string> Parameters { get; }
	}
}
