namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Provides the means to create the database, by specifying the
    /// name and the path where the database will be created at.
    /// </summary>
    public interface IDbSettings
    {
        /// <summary>
        /// File name of the database.
        /// </summary>
        string DatabaseName { get; }

        /// <summary>
        /// Settable so a default folder can be filled in.
        /// </summary>
        string DatabasePath { get; set; }
    }
}
