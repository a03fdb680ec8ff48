namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// The installed package's version name (for example "1.9.0") and its build code.
    /// </summary>
    public class PackageVersion
    {
        public PackageVersion(string versionName, string versionCode)
        {
            VersionName = versionName;
            VersionCode = versionCode;
        }

        public string VersionName { get; }

        public string VersionCode { get; }

        public VersionNumbers ToVersionNumbers() => VersionNumbers.Parse(VersionName);

        public override string ToString() => VersionName + " (" + VersionCode + ")";
    }
}
