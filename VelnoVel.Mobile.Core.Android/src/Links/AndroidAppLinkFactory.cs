/*
 * Routes generic link objects to the subclass's Intent-based CreateLink; anything that is not an
 * Intent, including null, yields null.
 */
using Android.Content;

namespace VelnoVel.Mobile.Core.Links
{
    /// <summary>
    /// Factory that handles IMxpAppLink
    /// </summary>
    public abstract class AndroidAppLinkFactory : IMxpAppLinkFactory
    {
        protected abstract IMxpAppLink CreateLink(Intent intent);

        public IMxpAppLink CreateLink(object url)
        {
            if (url is Intent data) // Android App Link
            {
                return CreateLink(data);
            }
            return null;
        }
    }
}
