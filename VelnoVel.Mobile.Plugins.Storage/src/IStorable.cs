namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Implementation of this interface provides the ability to save and delete objects from a database.
    /// </summary>
    public interface IStorable
    {
        /// <summary>
        /// Writes this object through the given store.
        /// </summary>
        void Save(IDbStore dbStore);

        /// <summary>
        /// Removes this object through the given store.
        /// </summary>
        void Delete(IDbStore dbStore);
    }
}
