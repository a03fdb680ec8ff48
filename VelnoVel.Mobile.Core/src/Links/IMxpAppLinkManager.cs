/*
 * Opens app links while awaiting an MxpAppLinkResult, or handles a link's result synchronously.
 */
namespace VelnoVel.Mobile.Core.Links
{
using System.Threading.Tasks;

    public interface IMxpAppLinkManager
	{
		bool HandleLinkResult(IMxpAppLink appLink);
		Task<MxpAppLinkResult> OpenLinkForResult(IMxpAppLink appLink);
	}
}
