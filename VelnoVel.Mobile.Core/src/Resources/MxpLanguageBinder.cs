/*
 * Exposes MvvmCross's language binder through IMxpLanguageBinder. Both constructors are forwarded
 * unchanged: one is scoped by an owning type, the other by optional namespace and type names.
 */
using MvvmCross.Base;
using MvvmCross.Localization;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Resources;
using System;

namespace VelnoVel.Mobile.Core.Resources
{
    public class MxpLanguageBinder : MvxLanguageBinder, IMxpLanguageBinder
    {
        public MxpLanguageBinder(Type owningObject) : base(owningObject)
        {
        }

        public MxpLanguageBinder(string namespaceName = null, string typeName = null) : base(namespaceName, typeName)
        {
        }
    }
}
