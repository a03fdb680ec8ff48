// Stands in for MvvmCross 6 (Android): MvvmCross.Platforms.Android - globals, the top-activity contract, Android
// binding contexts whose BindingInflate inflates a layout and binds the "local:MvxBind" text of each view to the
// DataContext, the Android target bindings (Text, Checked, Click, DrawableId, Bitmap), view type resolution, the
// binding builder that registers it all in Mvx.IoCProvider, and the Visibility plugin's converters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Binding.Extensions;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Visibility;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }

        Assembly ExecutableAssembly { get; }

        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxDatePicker : DatePicker
    {
        public MvxDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// Creates each view of a layout being inflated and binds its local:MvxBind text in the binding context.
    /// </summary>
    internal sealed class MvxBindingLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory2
    {
        internal const string ResAutoNamespace = "http://schemas.android.com/apk/res-auto";
        private static readonly string[] AndroidPrefixes = { "android.widget.", "android.view.", "android.webkit." };

        private readonly LayoutInflater _inflater;
        private readonly MvxAndroidBindingContext _bindingContext;
        private readonly LayoutInflater.IFactory2 _previous2;
        private readonly LayoutInflater.IFactory _previous;

        public MvxBindingLayoutInflaterFactory(LayoutInflater inflater, MvxAndroidBindingContext bindingContext, LayoutInflater.IFactory2 previous2, LayoutInflater.IFactory previous)
        {
            _inflater = inflater;
            _bindingContext = bindingContext;
            _previous2 = previous2;
            _previous = previous;
        }

        public View OnCreateView(string name, Context context, IAttributeSet attrs) => OnCreateView(null, name, context, attrs);

        public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var view = _previous2?.OnCreateView(parent, name, context, attrs) ?? _previous?.OnCreateView(name, context, attrs) ?? CreateView(name, attrs);
            var bindingText = attrs.GetAttributeValue(ResAutoNamespace, "MvxBind");
            if (view != null && !string.IsNullOrWhiteSpace(bindingText))
                _bindingContext.Bind(view, bindingText);
            return view;
        }

        private View CreateView(string name, IAttributeSet attrs)
        {
            if (name.Contains('.'))
                return _inflater.CreateView(name, null, attrs);
            foreach (var prefix in AndroidPrefixes)
            {
                var view = _inflater.CreateView(name, prefix, attrs);
                if (view != null)
                    return view;
            }

            var type = MvvmCross.Binding.MvxBindingRegistries.Resolve<IMvxNamespaceListViewTypeResolver>()?.Resolve(name);
            return type != null ? _inflater.CreateView(type.FullName, null, attrs) : null;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflaterHolder?.LayoutInflater;

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        /// <summary>
        /// Inflates the layout; every view carrying local:MvxBind is bound to this context's DataContext as it is created.
        /// </summary>
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var source = LayoutInflater ?? LayoutInflater.From(_droidContext);
            var inflater = source.CloneInContext(_droidContext ?? source.Context);
            inflater.Factory2 = new MvxBindingLayoutInflaterFactory(inflater, this, source.Factory2, source.Factory);
            // As MvvmCross's context wrapper does, the context's own inflater binds as well meanwhile, so views that
            // inflate their children through LayoutInflater.From(context) (a NavigationView's header) are bound too.
            var contextInflater = LayoutInflater.From(inflater.Context);
            var contextFactory2 = contextInflater.Factory2;
            contextInflater.Factory2 = inflater.Factory2;
            MvxAndroidBindingContextHelpers.Push(this);
            try
            {
                return inflater.Inflate(resourceId, viewGroup, attachToRoot);
            }
            finally
            {
                MvxAndroidBindingContextHelpers.Pop();
                contextInflater.Factory2 = contextFactory2;
            }
        }
    }

    /// <summary>
    /// The binding context inflating on this thread (views created during BindingInflate can take it).
    /// </summary>
    public static class MvxAndroidBindingContextHelpers
    {
        [ThreadStatic]
        private static Stack<IMvxAndroidBindingContext> _stack;

        public static IMvxAndroidBindingContext Current() => _stack != null && _stack.Count > 0 ? _stack.Peek() : null;

        internal static void Push(IMvxAndroidBindingContext context) => (_stack ??= new Stack<IMvxAndroidBindingContext>()).Push(context);

        internal static void Pop() => _stack.Pop();
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        private IMvxAndroidGlobals _androidGlobals;

        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }

        protected IMvxAndroidGlobals AndroidGlobals => _androidGlobals ??= Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
    }

    /// <summary>
    /// TextView.Text, two-way: each text change goes back to the source.
    /// </summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding, IMvxEditableTextView
    {
        private bool _subscribed;

        public MvxTextViewTextTargetBinding(TextView target) : base(target)
        {
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public string CurrentText => (Target as TextView)?.Text;

        protected TextView TextView => Target as TextView;

        public override void SubscribeToEvents()
        {
            if (TextView == null || _subscribed)
                return;
            TextView.AfterTextChanged += OnAfterTextChanged;
            _subscribed = true;
        }

        protected override bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) =>
            target is EditText && this.ShouldSkipSetValueAsHaveNearlyIdenticalNumericText(target, value);

        protected override void SetValueImpl(object target, object value) => ((TextView)target).Text = (string)value;

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && TextView != null)
                TextView.AfterTextChanged -= OnAfterTextChanged;
            _subscribed = false;
            base.Dispose(isDisposing);
        }

        private void OnAfterTextChanged(object sender, EventArgs e) => FireValueChanged(TextView?.Text);
    }

    /// <summary>
    /// CompoundButton.Checked, two-way.
    /// </summary>
    public class MvxCompoundButtonCheckedTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxCompoundButtonCheckedTargetBinding(CompoundButton target) : base(target)
        {
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected CompoundButton Button => Target as CompoundButton;

        public override void SubscribeToEvents()
        {
            if (Button == null || _subscribed)
                return;
            Button.CheckedChange += OnCheckedChange;
            _subscribed = true;
        }

        protected override void SetValueImpl(object target, object value) => ((CompoundButton)target).Checked = (bool)value;

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && Button != null)
                Button.CheckedChange -= OnCheckedChange;
            _subscribed = false;
            base.Dispose(isDisposing);
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) => FireValueChanged(e.IsChecked);
    }

    /// <summary>
    /// View.Click runs the command; the view is enabled only while the command can execute.
    /// </summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        public MvxViewClickBinding(View view) : base(view)
        {
            view.Click += OnClick;
        }

        public override Type TargetType => typeof(ICommand);

        protected View View => Target as View;

        protected override void SetValueImpl(object target, object value)
        {
            if (_command != null)
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            _command = value as ICommand;
            if (_command != null)
                _command.CanExecuteChanged += OnCanExecuteChanged;
            RefreshEnabledState();
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (View != null)
                    View.Click -= OnClick;
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                _command = null;
            }

            base.Dispose(isDisposing);
        }

        private void RefreshEnabledState()
        {
            if (View != null)
                View.Enabled = _command != null && _command.CanExecute(null);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) => RefreshEnabledState();

        private void OnClick(object sender, EventArgs e)
        {
            if (_command != null && _command.CanExecute(null))
                _command.Execute(null);
        }
    }

    /// <summary>
    /// ImageView from a drawable resource id ("DrawableId").
    /// </summary>
    public class MvxImageViewResourceIdTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewResourceIdTargetBinding(ImageView target) : base(target)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value) => ((ImageView)target).SetImageResource((int)value);
    }

    /// <summary>
    /// ImageView from a Bitmap ("Bitmap").
    /// </summary>
    public class MvxImageViewBitmapTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewBitmapTargetBinding(ImageView target) : base(target)
        {
        }

        public override Type TargetType => typeof(Bitmap);

        protected override void SetValueImpl(object target, object value) => ((ImageView)target).SetImageBitmap((Bitmap)value);
    }
}

namespace MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers
{
    /// <summary>
    /// Resolves a short view name in layouts ("TextView") against the namespaces added to it.
    /// </summary>
    public interface IMvxNamespaceListViewTypeResolver
    {
        void Add(string namespaceName);

        Type Resolve(string tagName);
    }

    public class MvxNamespaceListViewTypeResolver : IMvxNamespaceListViewTypeResolver
    {
        private readonly IMvxTypeCache<View> _typeCache;
        private readonly List<string> _namespaces = new List<string>();

        public MvxNamespaceListViewTypeResolver(IMvxTypeCache<View> typeCache)
        {
            _typeCache = typeCache;
        }

        public void Add(string namespaceName) => _namespaces.Add(namespaceName);

        public Type Resolve(string tagName)
        {
            foreach (var namespaceName in _namespaces)
            {
                if (_typeCache.FullNames.TryGetValue(namespaceName + "." + tagName, out var type))
                    return type;
            }

            return null;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>
    /// Registers the binding services in Mvx.IoCProvider. Each registry is filled before it is registered, so
    /// CallbackWhenRegistered callbacks see the built-in entries and may add or override.
    /// </summary>
    public class MvxAndroidBindingBuilder
    {
        /// <summary>
        /// Only five registries are registered here, and no binder, binding description parser or
        /// source binding factory, which the MvvmCross binding builder also registers.
        /// </summary>
        public virtual void DoRegistration()
        {
            var ioc = Mvx.IoCProvider;

            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            ioc.RegisterSingleton<IMvxValueConverterRegistry>(converters);

            var combiners = new MvxValueCombinerRegistry();
            FillValueCombiners(combiners);
            ioc.RegisterSingleton<IMvxValueCombinerRegistry>(combiners);

            var targetFactories = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targetFactories);
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);

            var bindingNames = new MvxBindingNameRegistry();
            FillDefaultBindingNames(bindingNames);
            ioc.RegisterSingleton<IMvxBindingNameRegistry>(bindingNames);

            var viewTypes = new MvxTypeCache<View>();
            ioc.RegisterSingleton<IMvxTypeCache<View>>(viewTypes);
            ioc.RegisterSingleton<IMvxNamespaceListViewTypeResolver>(new MvxNamespaceListViewTypeResolver(viewTypes));
        }

        /// <summary>
        /// The Visibility plugin's converters: "Visibility" and "InvertedVisibility".
        /// </summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
            registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
        }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
            registry.AddOrOverwrite("Format", new MvxFormatValueCombiner());
            registry.AddOrOverwrite("CommandParameter", new MvxCommandParameterValueCombiner());
        }

        /// <summary>
        /// Only five Android target bindings are registered here, while the MvvmCross Android
        /// binding builder registers many more view properties and events.
        /// </summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view));
            registry.RegisterCustomBindingFactory<CompoundButton>("Checked", view => new MvxCompoundButtonCheckedTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("DrawableId", view => new MvxImageViewResourceIdTargetBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("Bitmap", view => new MvxImageViewBitmapTargetBinding(view));
        }

        protected virtual void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
        {
            registry.AddOrOverwrite(typeof(Button), "Click");
            registry.AddOrOverwrite(typeof(TextView), "Text");
            registry.AddOrOverwrite(typeof(CompoundButton), "Checked");
        }
    }
}

namespace MvvmCross.Plugin.Visibility
{
    /// <summary>
    /// Visible for a true value (true, a number above 0, a non-blank string, any other object), else Gone.
    /// </summary>
    public class MvxVisibilityValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            IsATrueValue(value) ? ViewStates.Visible : ViewStates.Gone;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        protected static bool IsATrueValue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    return !string.IsNullOrWhiteSpace(s);
                case int _:
                case long _:
                case short _:
                case double _:
                case float _:
                case decimal _:
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0;
                default:
                    return true;
            }
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            IsATrueValue(value) ? ViewStates.Gone : ViewStates.Visible;
    }
}
