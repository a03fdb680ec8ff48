// Stand-in for Mono.Android (Android host): the column names of openable documents.
namespace Android.Provider
{
    public interface IOpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
}
