using System;
using MvvmCross.Logging;
using VelnoVel.Core.Logging;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Writes MvvmCross's log output to the app logger, level for level.
	/// </summary>
	public class MvxLogAdapter : IMvxLog
	{
		public MvxLogAdapter(ILogger logger)
		{
			Logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		private ILogger Logger { get; }

		public bool IsLogLevelEnabled(MvxLogLevel logLevel) => Logger.IsLogLevelEnabled(ToLogLevel(logLevel));

		public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
		{
			return Logger.Log(ToLogLevel(logLevel), messageFunc, exception, formatParameters);
		}

		private static LogLevel ToLogLevel(MvxLogLevel logLevel)
		{
			switch (logLevel)
			{
				case MvxLogLevel.Trace: return LogLevel.Trace;
				case MvxLogLevel.Debug: return LogLevel.Debug;
				case MvxLogLevel.Info: return LogLevel.Info;
				case MvxLogLevel.Warn: return LogLevel.Warn;
				case MvxLogLevel.Error: return LogLevel.Error;
				default: return LogLevel.Fatal;
			}
		}
	}

	/// <summary>
	/// Hands out the one adapter for every log name, so all MvvmCross output goes to the app logger.
	/// </summary>
	public class MvxLogProviderAdapter : IMvxLogProvider
	{
		public MvxLogProviderAdapter(MvxLogAdapter logAdapter)
		{
			LogAdapter = logAdapter ?? throw new ArgumentNullException(nameof(logAdapter));
		}

		private MvxLogAdapter LogAdapter { get; }

		public IMvxLog GetLogFor(string name) => LogAdapter;
	}
}
