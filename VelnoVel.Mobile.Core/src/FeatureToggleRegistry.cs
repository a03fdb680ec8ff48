/*
 * Keeps feature toggles in one list and blocks duplicates when adding. Each toggle is keyed either
 * by a feature type T, using its full type name, or by a free string. Lookups by type return only
 * the class toggle for T, while lookups by name match any toggle whose Name equals the string.
 * Toggling can enable only existing entries.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.Core {

	internal class ClassFeatureToggle<T> : IFeatureToggle
		where T : IFeature
	{
		public ClassFeatureToggle(bool enabled) {
			Enabled = enabled;
		}
		public string Name
		{
			get { return typeof(T).FullName; }
		}

		public bool Enabled { get; set; }

	}

	internal class NameFeatureToggle : IFeatureToggle
	{
		public NameFeatureToggle(string name, bool enabled) {
			Name = name;
			Enabled = enabled;
		}

		public bool Enabled { get; set; }
		public string Name { get; }
	}


	internal class FeatureToggleRegistry
	{
		public FeatureToggleRegistry() {
			Features = new List<IFeatureToggle>();
		}

		public void Add<T>(bool enabled)
			where T : IFeature {
			// Only an earlier class toggle for the same T counts as a duplicate here.
			if (Features.OfType<ClassFeatureToggle<T>>().Any()) {
				throw new MxpException("Duplicate Feature toggle being added");
			}
			Features.Add(new ClassFeatureToggle<T>(enabled));
		}


		public void Add(string name, bool enabled) {
			if (Features.OfType<NameFeatureToggle>().Any(t => t.Name == name) ) {
				throw new MxpException("Duplicate Feature toggle being added");
			}
			Features.Add(new NameFeatureToggle(name,enabled));
		}


		public void Add(IFeatureToggle toggle) {
			// Unlike the other Add overloads, this compares names across every kind of toggle.
			if ( Features.Any(t => t.Name == toggle.Name)) {
				throw new MxpException("Duplicate Feature toggle being added");
			}
			Features.Add(toggle);
		}

		public ClassFeatureToggle<T> FindFeatureToggle<T>() where T : IFeature {
			return Features.OfType<ClassFeatureToggle<T>>().FirstOrDefault();
		}

		public bool ContainsEnabled<T>() where T : IFeature {
			var t = FindFeatureToggle<T>();
			return t!=null && t.Enabled;
		}

		public IFeatureToggle FindFeatureToggle(string name) {
			return Features.FirstOrDefault(t => t.Name == name);
		}

		public bool ContainsEnabled(string name) {
			var t = FindFeatureToggle(name);
			return  t != null && t.Enabled;
		}


		public void Toggle<T>(bool enabled) where T : IFeature {
			var t = FindFeatureToggle<T>();
			// Disabling a missing toggle does nothing, but enabling one throws; for example,
			// Toggle("X", false) with no X returns quietly, while Toggle("X", true) throws.
			if (t == null && enabled ) 
			{throw new MxpException("Cannot set FeatureToggle '" + typeof (T).Name + "' as it does not exist");}

			if (t != null)
				t.Enabled = enabled;
		}
		public void Toggle(string name, bool enabled)  {
			var t = FindFeatureToggle(name);
			if (t == null && enabled ) {
				throw new MxpException("Cannot set FeatureToggle '" + name + "' as it does not exist");
			}

			if (t != null)
				t.Enabled = enabled;
		}


		public List<IFeatureToggle> Features { get; }
	}
}
