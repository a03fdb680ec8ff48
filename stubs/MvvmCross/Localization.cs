// Stands in for MvvmCross 6: MvvmCross.Localization (text provider and language binder).
using System;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    /// <summary>
    /// Looks texts up through the IMvxTextProvider registered with the IoC provider, under this binder's namespace and type
    /// keys; an entry that is not found gives the entry key itself.
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public MvxLanguageBinder(Type owningObject)
            : this(owningObject.Namespace, owningObject.Name)
        {
        }

        public string GetText(string entryKey)
        {
            return TextProvider.TryGetText(out var text, _namespaceName, _typeName, entryKey) && text != null ? text : entryKey;
        }

        public string GetText(string entryKey, params object[] args)
        {
            return TextProvider.TryGetText(out var text, _namespaceName, _typeName, entryKey, args) ? text : entryKey;
        }

        private static IMvxTextProvider TextProvider => Mvx.IoCProvider.Resolve<IMvxTextProvider>();
    }
}
