using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Binding.Bindings.Target.Construction;

namespace VelnoVel.Mobile.Core.Controls.Bindings
{
	/// <summary>
	/// A binding that sets the typeface of a <see cref="TextView"/>
	/// </summary>
	/// <remarks>
	/// Implementation details: we maintain a static dictionary of typefaces loaded
	/// from the application assets.  These are shared across all instances of
	/// the binding class; LookupFont guards access to it with a lock.
	/// </remarks>
	public class MxpTextViewTypefaceTargetBinding : MvxAndroidTargetBinding
	{
		/// <summary>
		/// Keys ignore case, so "Roboto.ttf" and "roboto.ttf" share one entry. Whichever spelling
		/// is requested first is the asset path that gets loaded.
		/// </summary>
		private static readonly Dictionary<string, Typeface> _fonts = new Dictionary<string, Typeface>(StringComparer.OrdinalIgnoreCase);
		private static readonly object _syncRoot = new object();

		public MxpTextViewTypefaceTargetBinding(TextView textView) : base(textView) { }
		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
		public override Type TargetType => typeof(Typeface);

		private Typeface LookupFont(string fontName)
		{
			// The lock covers the asset load too, so two first requests for the same name load it
			// only once.
			lock (_syncRoot)
			{
				if (!_fonts.TryGetValue(fontName, out var result))
				{
					// Each name is loaded from the assets once and kept for the app's lifetime. A
					// failed load throws and caches nothing.
					result = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, fontName);
					_fonts.Add(fontName, result);
				}

				return result;
			}
		}

		public static void Register(IMvxTargetBindingFactoryRegistry registry)
		{
			registry.RegisterCustomBindingFactory<TextView>(
				"Typeface",
				tv => new MxpTextViewTypefaceTargetBinding(tv));
		}

		protected override void SetValueImpl(object target, object value)
		{
			// The bound value is an asset file name, not a Typeface.
			var typefaceName = value as string;
			if (value != null)
			{
				((TextView)target).Typeface = LookupFont(typefaceName);
			}
			else
			{
				Mxp.Logger.Warn("Mxp: MxpBinding: Cannot bind Typeface as font is not specified");
			}
		}
	}
}
