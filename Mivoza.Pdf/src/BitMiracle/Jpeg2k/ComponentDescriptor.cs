/*
 * Copies the given component's fields into its own int and bool fields when constructed and keeps
 * the component itself, so that CreatePixels can build a J2kPixels over it; DecodedImage and
 * ImageDecoder create one descriptor for each component when they build their component lists.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class ComponentDescriptor
	{
		private readonly p m_component;
		private readonly int m_x0, m_y0, m_width, m_height;
		private int m_precision;
		private readonly bool m_signed;
		private readonly int m_dx, m_dy;

		public ComponentDescriptor(p component)
		{
			m_x0 = (int)component.jv;
			m_y0 = (int)component.jw;
			m_width = (int)component.jt;
			m_height = (int)component.ju;
			Precision = (int)component.jx;
			m_signed = component.jz != 0;
			m_dx = (int)component.jr;
			m_dy = (int)component.js;
			m_component = component;
		}

		public int Precision { set { m_precision = value; } }
		
		public J2kPixels CreatePixels() { return new J2kPixels(m_component); }
	}
}
