using System;
using VelnoVel.Mobile.Core.Bootstrap;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Runs the bootstrapper registered with Mxp.RegisterBootstrapper once per process: Initialize, then (for an app
	/// with UI, when asked) InitializeUI, then starts the app. Later calls only add what has not run yet.
	/// </summary>
	public class MxpBootstrapperLoader : IMxpBootstrapperLoader
	{
		private static readonly object SyncRoot = new object();
		private bool _uiInitialized;

		private MxpBootstrapperLoader(IMxpBootstrapper bootstrapper)
		{
			Bootstrapper = bootstrapper;
		}

		public static bool HasExecuted { get; private set; }

		public static MxpBootstrapperLoader Instance { get; private set; }

		public IMxpBootstrapper Bootstrapper { get; }

		/// <summary>
		/// The loader of this process, creating the registered bootstrapper with the given constructor arguments the
		/// first time (the Android head passes its application context).
		/// </summary>
		public static MxpBootstrapperLoader Load(params object[] bootstrapperArguments)
		{
			lock (SyncRoot)
			{
				if (Instance == null)
				{
					var type = Mxp.BootstrapperType ?? throw new MxpException("No bootstrapper registered. Call Mxp.RegisterBootstrapper first");
					Instance = new MxpBootstrapperLoader((IMxpBootstrapper)Activator.CreateInstance(type, bootstrapperArguments));
				}
				return Instance;
			}
		}

		/// <summary>
		/// Brings the platform up with its UI, for a view restored without going through the launcher.
		/// </summary>
		public static void InitialiseUI(object context)
		{
			Load(context).Initialize(true);
		}

		public bool Initialize(bool initUI, IBootstrapListener listener = null)
		{
			lock (SyncRoot)
			{
				if (!HasExecuted)
				{
					Bootstrapper.Initialize(listener);
					HasExecuted = true;
				}

				if (initUI && !_uiInitialized && Bootstrapper is IMxpAppBootstrapper appBootstrapper)
				{
					appBootstrapper.InitializeUI();
					_uiInitialized = true;
				}

				Mxp.App?.Start();
				return true;
			}
		}
	}
}
