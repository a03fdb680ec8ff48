/*
 * Turns a navigation request into one string and back. The key, flags, close setting and
 * serialized parameter map become four entries of an outer map, which is then serialized in turn.
 * ReadRequest reverses each step and rebuilds the bundle, context and request.
 */
using System.Collections.Generic;

namespace VelnoVel.Mobile.Core.Navigation
{
    public class NavigationSerializer : INavigationSerializer
    {
        private const string KeyParams = "Params";
        private const string KeyPageName = "Page";
        private const string KeyFlags = "Flags";
        private const string KeyCloseOnNavigate = "CloseOnNavigate";

        public NavigationSerializer()
        {
        }

        public NavigationRequest ReadRequest(string text)
        {
            var serializer = new MxpStringDictionarySerializer();
            var map = serializer.Read( text );
            var key = map[KeyPageName];
            // The parameters arrive as a serialized string nested inside the outer map and are
            // parsed a second time below.
            var dict = map[KeyParams];
            // Flags travel as their integer value, and int.Parse throws on non-numeric text.
            // bool.ToString writes True or False, which bool.Parse reads back.
            var flags = int.Parse( map[KeyFlags] );
            var closeOnNavigate = bool.Parse( map[KeyCloseOnNavigate] );
            var parameters = new MxpBundle( serializer.Read( dict ) );
            var context = new NavigationContext( parameters );
            // Flags is assigned after the constructor has set AddHistory, so the stored value
            // replaces that default.
            return new NavigationRequest( key, context ) {CloseOnNavigate = closeOnNavigate, Flags = (NavigationFlags)flags};
        }

        public string WriteRequest(NavigationRequest request)
        {
            var serializer = new MxpStringDictionarySerializer();
            var map = new Dictionary<string, string>();
            map[KeyPageName] = request.Key;
            map[KeyParams] = serializer.Write( request.Context.Parameters.Data );
            map[KeyFlags] = ((int)request.Flags).ToString();
            map[KeyCloseOnNavigate] = request.CloseOnNavigate.ToString();
            return serializer.Write( map );
        }
    }
}
