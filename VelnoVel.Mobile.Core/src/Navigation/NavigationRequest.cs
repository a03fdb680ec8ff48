/*
 * Describes one navigation step: the target key, the parameter context, flags such as AddHistory,
 * and whether to animate or to close the current view.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Navigation
{
    public class NavigationRequest
    {
        /// <summary>
        /// Shared sentinel requests built with reserved keys; they carry the same defaults as any
        /// request made from a key alone.
        /// </summary>
        public static readonly NavigationRequest UnknownRequest = new NavigationRequest( "__NULL__" );
        public static readonly NavigationRequest NullViewModelRequest = new NavigationRequest( "__NULL_VIEWMODEL__" );
        
        public NavigationRequest(string key)
        {
            // The key is validated here, and the context-taking constructor inherits this check
            // through its chained call.
            Check.ArgumentNotNullOrEmptyString(key, "Key");
            this.Key = key;
            this.Context = NavigationContext.Empty();
            // By default a request is recorded in history and animated, and CloseOnNavigate stays
            // false.
            this.Flags = NavigationFlags.AddHistory;
            this.Animate = true;
        }

        public NavigationRequest(string key, NavigationContext context)
          : this(key)
        {
          this.Context = context;
          this.Flags = NavigationFlags.AddHistory;
        }

        public string Key { get; }

        public NavigationContext Context { get; private set; }

        public NavigationFlags Flags { get; set; }

        public bool CloseOnNavigate { get; set; }

        public bool Animate { get; set; }

        public override string ToString() => $"[Key={Key},Flags={Flags}]";

        /// <summary>
        /// HasFlag is true only when every bit of flag is set in Flags, so a combined flag needs
        /// all of its parts.
        /// </summary>
        public bool IsFlagSet( NavigationFlags flag )
        {
            return this.Flags.HasFlag( flag );
        }
    }
}
