/*
 * Wraps a decoded image and checks the license first, throwing if the status is invalid. The
 * component list is built on the first read of Components: one J2kImageComponent per entry of the
 * image's kl array, each made through a ComponentDescriptor, and the same list is returned on
 * every later read.
 */
using System.Collections.ObjectModel;

#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class DecodedImage
	{
		private readonly q m_image;
		private ReadOnlyCollection<J2kImageComponent> m_components;

		public DecodedImage(q image)
		{
			LicenseChecker.Check();
			m_image = image;
		}

		public ReadOnlyCollection<J2kImageComponent> Components { get { if (m_components == null) CreateComponents();
				return m_components; } }

		private void CreateComponents()
		{
			J2kImageComponent[] components = new J2kImageComponent[m_image.kl.Length];
			for (int i = 0; i < components.Length; i++)
			{
				ComponentDescriptor descriptor = new ComponentDescriptor(m_image.kl[i]);
				components[i] = new J2kImageComponent(descriptor);
			}

			m_components = new ReadOnlyCollection<J2kImageComponent>(components);
		}
	}
}
