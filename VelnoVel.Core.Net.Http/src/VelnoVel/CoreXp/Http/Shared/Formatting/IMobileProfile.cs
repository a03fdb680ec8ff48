/*
 * Describes a mobile profile entity as two settable lists, one of MobileUIElement items and one of
 * MobileUIOption items.
 */
namespace VelnoVel.CoreXp.Http.Shared.Formatting
{
    #region Using Directives

    using VelnoVel.Core.Net.Http.Formatting;
    using System.Collections.Generic;

    #endregion

    public interface IMobileProfile : IHttpEntity
    {
        #region Properties

        List<MobileUIElement> MobileUIElements { get; set; }
        List<MobileUIOption> MobileUIOptions { get; set; }
        #endregion
    }
}
