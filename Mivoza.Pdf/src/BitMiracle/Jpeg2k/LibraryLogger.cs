/*
 * Wraps an ILog obtained from ei.awv under the given name with "BitMiracle.Jpeg2k." in front of
 * it. Info, Warn and Error each pass the message and its format arguments to a dy helper, but only
 * when a separate dy check on the log passes.
 */
#pragma warning disable 1591

namespace BitMiracle.Jpeg2k
{
	internal class LibraryLogger
	{
		private string m_name;
		private readonly ILog m_log;

		public LibraryLogger(string name)
		{
			this.Name = name;
			m_log = ei.awv("BitMiracle." + "Jpeg2k." + name);
		}

		private string Name { set { m_name = value; } }

		private ILog Log { get { return m_log; } }

		public void Info(string message, params object[] args)
		{
			if (dy.avb(Log))
			{
				dy.avf(Log, message, args);
			}
		}

		public void Warn(string message, params object[] args)
		{
			if (dy.avc(Log))
			{
				dy.avh(Log, message, args);
			}
		}

		public void Error(string message, params object[] args)
		{
			if (dy.ava(Log))
			{
				dy.avd(Log, message, args);
			}
		}
	}
}
