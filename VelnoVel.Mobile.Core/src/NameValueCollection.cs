/*
 * Extends a string-keyed dictionary with AllKeys, an array copy of the keys, and HasKeys, true
 * when any entry exists.
 */
using System.Linq;
using System.Collections.Generic;
namespace VelnoVel.Mobile.Core
{
    public class NameValueCollection : Dictionary<string, string>
    {
        public string[] AllKeys => Keys.ToArray();
        public bool HasKeys() => Count > 0;
    }
}
