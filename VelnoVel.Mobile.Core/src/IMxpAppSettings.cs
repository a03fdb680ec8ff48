namespace VelnoVel.Mobile.Core
{
	using System.ComponentModel;

	using VelnoVel.Core.Logging;

	/// <summary>
	/// App settings with change notification; Version, log level and insights tracking can be
	/// changed, and Save writes them out.
	/// </summary>
	public interface IMxpAppSettings : INotifyPropertyChanged
	{
		string Name { get; }
		string SupportEmail { get; }
		string Version { get; set; }
	    LogLevel LogLevel { get; set; }
        bool TrackInsights { get; set; }
        void Save();
	}
}
