using System;
using System.Linq;
using MvvmCross;
using MvvmCross.Converters;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Bootstrapper of an app with UI. On top of the shared start-up it registers the app's resource loader, and
	/// InitializeUI configures the UI, creates the view presenter and fills the navigation map.
	/// </summary>
	public abstract class MxpAppBootstrapperBase : MxpBootstrapperBase, IMxpAppBootstrapper
	{
		/// <summary>
		/// Names the app in insights and logs.
		/// </summary>
		public virtual string ApplicationTag => GetType().Name;

		/// <summary>
		/// Set by an app hosted in a forms UI; it then supplies the view presenter.
		/// </summary>
		protected IMxpFormsBootstrapper FormsBootstrapper { get; set; }

		public void InitializeUI()
		{
			Mxp.Logger.Debug("Mxp: Initializing UI...");
			ConfigureUI();
			CreateViewPresenter();
			ConfigureNavigation(Mxp.IoC.Resolve<INavigationMapper>());
		}

		/// <summary>
		/// The app's resource loader becomes the platform-wide one (Mxp.Platform.ResourceLoader).
		/// </summary>
		protected override void ConfigureContainer()
		{
			var resourceLoader = CreateResourceLoader();
			if (resourceLoader != null)
			{
				Mxp.IoC.RegisterSingletonInstance(resourceLoader);
			}
		}

		/// <summary>
		/// Maps every view in the app's assembly that carries a NavigationMapAttribute, unless its page name is
		/// mapped already; mappings added before this call win.
		/// </summary>
		protected virtual void ConfigureNavigation(INavigationMapper mapper)
		{
			var views = GetType().Assembly.GetTypes()
				.Select(type => new { Type = type, Map = type.GetCustomAttributes(typeof(NavigationMapAttribute), false).OfType<NavigationMapAttribute>().FirstOrDefault() })
				.Where(view => view.Map != null);
			foreach (var view in views)
			{
				if (mapper.ResolveMapping(view.Map.PageName) == null)
				{
					mapper.AddMapping(view.Map.CreateMapping(view.Type));
				}
			}
		}

		protected abstract IResourceLoader CreateResourceLoader();

		/// <summary>
		/// The presenter is expected to register itself as IMxpViewPresenter.
		/// </summary>
		protected abstract IMxpViewPresenter CreateViewPresenter();

		/// <summary>
		/// Arranges for RegisterValueConverters to run as soon as a value converter registry is registered.
		/// </summary>
		protected virtual void ConfigureUI()
		{
			Mvx.IoCProvider.CallbackWhenRegistered<IMvxValueConverterRegistry>(RegisterValueConverters);
		}

		protected virtual void RegisterValueConverters(IMvxValueConverterRegistry registry)
		{
		}
	}

	/// <summary>
	/// The part of a forms-hosted app that supplies the view presenter.
	/// </summary>
	public interface IMxpFormsBootstrapper
	{
		IMxpViewPresenter CreateViewPresenter();
	}
}
