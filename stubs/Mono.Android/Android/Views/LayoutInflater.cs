// Stand-in for Mono.Android (Android host): LayoutInflater builds a view tree from the embedded layout XML
// (res/layout/<name>.xml): element name -> view class, <include>, <merge>, <fragment>, and each view reads its
// attributes from the IAttributeSet it is constructed with.
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, Exception inner) : base(message)
        {
            InnerCause = inner;
        }

        public Exception InnerCause { get; }

        public override string ToString() => base.ToString() + (InnerCause == null ? string.Empty : Environment.NewLine + "Caused by: " + InnerCause);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] WidgetPrefixes = { "android.widget.", "android.view.", "android.webkit." };

        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        protected LayoutInflater(LayoutInflater original, Context newContext) : this(newContext)
        {
            Factory = original.Factory;
            Factory2 = original.Factory2;
            FragmentHost = original.FragmentHost;
        }

        public Context Context { get; }

        public IFactory Factory { get; set; }

        public IFactory2 Factory2 { get; set; }

        /// <summary>The fragment manager that takes &lt;fragment&gt; tags (a fragment's child manager, else the activity's).</summary>
        internal AndroidX.Fragment.App.FragmentManager FragmentHost { get; set; }

        public static LayoutInflater From(Context context) =>
            context is Android.App.Activity activity ? activity.LayoutInflater : new LayoutInflater(context);

        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(this, newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement element;
            try
            {
                element = LoadLayout(resource);
            }
            catch (Resources.NotFoundException e)
            {
                // Android's Inflate lets the Resources.NotFoundException for a missing layout pass
                // through unchanged. This stub wraps it in an InflateException and keeps the
                // original exception as InnerCause.
                throw new InflateException("Layout resource ID #0x" + resource.ToString("x") + " not found: " + e.Message, e);
            }

            return Inflate(element, root, attachToRoot);
        }

        internal View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            var attrs = new XmlAttributeSet(element);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }

            var view = CreateViewFromTag(root, element, attrs);
            ViewGroup.LayoutParams layoutParams = null;
            if (root != null)
            {
                layoutParams = root.GenerateLayoutParams(attrs);
                if (!attachToRoot)
                    view.LayoutParameters = layoutParams;
            }
            else
            {
                // With no root, Android leaves the inflated view's layout params null. This stub
                // instead gives the view MarginLayoutParams read from the element's attributes,
                // unless the view already set its own.
                view.LayoutParameters ??= new ViewGroup.MarginLayoutParams(Context, attrs);
            }

            InflateChildren(element, view);
            if (root != null && attachToRoot)
            {
                root.AddView(view, layoutParams);
                return root;
            }

            return view;
        }

        /// <summary>Creates a view object of the given class name (a [Register] Java name, a qualified or an android.widget name).</summary>
        public View CreateView(string name, string prefix, IAttributeSet attrs)
        {
            // Android's CreateView throws for a class it cannot load, but this stub returns null.
            // This stub also falls back to a (Context) constructor, where Android requires the
            // (Context, AttributeSet) one.
            var type = ResolveViewType((prefix ?? string.Empty) + name);
            if (type == null)
                return null;
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context, attrs });
                ctor = type.GetConstructor(new[] { typeof(Context) });
                if (ctor != null)
                    return (View)ctor.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException(attrs.PositionDescription + ": Error inflating class " + name + ": " + e.InnerException?.Message, e.InnerException);
            }

            throw new InflateException(attrs.PositionDescription + ": Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
        }

        /// <summary>Creates a view for a name without a package (TextView, LinearLayout ...).</summary>
        protected virtual View OnCreateView(string name, IAttributeSet attrs)
        {
            // Android's phone inflater tries the android.widget., android.webkit. and android.app.
            // prefixes, then android.view. This stub tries its own prefix list, then looks the
            // bare name up as a managed view type.
            foreach (var prefix in WidgetPrefixes)
            {
                var view = CreateView(name, prefix, attrs);
                if (view != null)
                    return view;
            }

            return CreateView(name, null, attrs);
        }

        protected virtual View OnCreateView(View parent, string name, IAttributeSet attrs) => OnCreateView(name, attrs);

        /// <summary>The managed view type for a layout element name; null when none matches.</summary>
        internal static Type ResolveViewType(string name)
        {
            var type = RegisterAttribute.FindType(name);
            if (type == null && name.StartsWith("com.", StringComparison.Ordinal))
                type = RegisterAttribute.FindType(name.Substring(4));
            if (type == null && !name.Contains('.'))
            {
                var matches = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !RegisterAttribute.IsFramework(a.GetName().Name))
                    .SelectMany(RegisterAttribute.LoadableTypes)
                    .Where(t => t.Name == name && typeof(View).IsAssignableFrom(t) && !t.IsAbstract).Take(2).ToList();
                if (matches.Count == 1)
                    type = matches[0];
            }

            return type != null && typeof(View).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
        }

        private static XElement LoadLayout(int resource) => ResourceTable.LoadXml(resource, "layout");

        private View CreateViewFromTag(View parent, XElement element, IAttributeSet attrs)
        {
            var name = element.Name.LocalName;
            if (name == "view")
                name = (string)element.Attribute("class");
            if (name == "fragment" || name == "androidx.fragment.app.FragmentContainerView" && element.Attribute(XName.Get("name", ResourceTable.AndroidNs)) != null)
                return CreateFragmentView(parent, attrs);
            View view = null;
            try
            {
                view = Factory2?.OnCreateView(parent, name, Context, attrs) ?? Factory?.OnCreateView(name, Context, attrs);
                view ??= name.Contains('.') ? CreateView(name, null, attrs) : OnCreateView(parent, name, attrs);
            }
            catch (InflateException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InflateException(Position(element) + ": Error inflating class " + name + ": " + e.Message, e);
            }

            return view ?? throw new InflateException(Position(element) + ": Error inflating class " + name + ": class not found");
        }

        private View CreateFragmentView(View parent, IAttributeSet attrs)
        {
            var host = FragmentHost ?? (Context as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager
                       ?? throw new InflateException(attrs.PositionDescription + ": <fragment> needs a FragmentActivity context");
            var className = attrs.GetAttributeValue(ResourceTable.AndroidNs, "name") ?? attrs.GetAttributeValue(string.Empty, "class");
            var id = ResourceTable.IdOfReference(attrs.GetAttributeValue(ResourceTable.AndroidNs, "id"));
            var tag = attrs.GetAttributeValue(ResourceTable.AndroidNs, "tag");
            return host.CreateFragmentFromLayout(className, id, tag, parent as ViewGroup, Context, attrs);
        }

        private void InflateChildren(XElement parentElement, View parent)
        {
            foreach (var element in parentElement.Elements())
            {
                var name = element.Name.LocalName;
                // Android acts on these tags: <requestFocus> gives the parent focus, and <tag>
                // sets a keyed tag on it. This stub skips both.
                if (name is "requestFocus" or "tag")
                    continue;
                var group = parent as ViewGroup ?? throw new InflateException(Position(element) + ": child of a view that is not a ViewGroup");
                if (name == "include")
                {
                    Include(element, group);
                    continue;
                }

                if (name == "merge")
                    throw new InflateException(Position(element) + ": <merge /> must be the root element");
                var attrs = new XmlAttributeSet(element);
                var view = CreateViewFromTag(parent, element, attrs);
                if (view.Parent != null)
                    continue;
                var layoutParams = group.GenerateLayoutParams(attrs);
                InflateChildren(element, view);
                group.AddView(view, layoutParams);
            }

            parent.DispatchFinishInflate();
        }

        private void Include(XElement include, ViewGroup parent)
        {
            var layout = (string)include.Attribute("layout");
            var layoutId = ResourceTable.IdOfReference(ResourceTable.Resolve(layout) ?? layout);
            var element = LoadLayout(layoutId);
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, parent);
                return;
            }

            var attrs = new XmlAttributeSet(element);
            var view = CreateViewFromTag(parent, element, attrs);
            var includeAttrs = new XmlAttributeSet(include);
            var layoutParams = includeAttrs.GetAttributeValue(ResourceTable.AndroidNs, "layout_width") != null
                ? parent.GenerateLayoutParams(includeAttrs)
                : parent.GenerateLayoutParams(attrs);
            var id = includeAttrs.GetAttributeValue(ResourceTable.AndroidNs, "id");
            if (id != null)
                view.Id = ResourceTable.IdOfReference(id);
            switch (View.AndroidAttr(includeAttrs, "visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
            }

            InflateChildren(element, view);
            parent.AddView(view, layoutParams);
        }

        private static string Position(XElement element) =>
            "Layout line " + (((IXmlLineInfo)element).HasLineInfo() ? ((IXmlLineInfo)element).LineNumber.ToString() : "?") + " <" + element.Name.LocalName + ">";

        public interface IFactory : IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }
}
