namespace VelnoVel.Mobile.Core.Links
{
    /// <summary>
    /// Base of the app links; a platform link decides which incoming links it matches. A link handles what it matches.
    /// </summary>
    public abstract class MxpAppLink : IMxpAppLink
    {
        protected MxpAppLink(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public abstract bool Matches(object link);

        public virtual bool Handle(object link)
        {
            return Matches(link);
        }
    }
}
