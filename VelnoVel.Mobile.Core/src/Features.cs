/*
 * Public entry point that holds a private FeatureToggleRegistry and forwards every call to it, so
 * the duplicate and missing-toggle rules come from the registry.
 */
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core {
	// Simple feature toggle switch
	public class Features : IFeatures {
		public Features() {
			Registry = new FeatureToggleRegistry();
		}

		public void Add<T>(bool enabled)
			where T : IFeature {
			Registry.Add<T>(enabled);
		}

		public void Add(string name, bool enabled) {
			Registry.Add(name, enabled);
		}


		public void Add(IFeatureToggle toggle) {
			// Null is rejected here because the registry reads toggle.Name without checking it.
			Check.ArgumentNotNull(toggle, nameof(toggle));
			Registry.Add(toggle);
		}


		public void Toggle<T>(bool enabled) where T : IFeature {
			Registry.Toggle<T>(enabled);
		}

		public void Toggle(string name, bool enabled) {

			Registry.Toggle(name,enabled);	
		}


		/// <summary>
		/// Returns false both for a missing toggle and for a disabled one.
		/// </summary>
		public bool IsEnabled<T>() where T : IFeature {
			return Registry.ContainsEnabled<T>();
		}

		public bool IsEnabled(string name) {
			return Registry.ContainsEnabled(name);
		}

		private FeatureToggleRegistry Registry { get; }
	}
}
