/*
 * Two enums: API key kinds, each tagged with an EntityValue attribute whose argument differs per
 * member (Unknown passes null), and the member kinds a custom attribute can target.
 */
namespace VelnoVel.Core
{
    public enum ApiKeyType
    {
        [EntityValue(null)]
        Unknown,
        [EntityValue("<SYNEDEX_API_KEY_ID>")]
        SyneDex,
        [EntityValue("<INTERFACES_API_KEY_ID>")]
        Interfaces,
        [EntityValue("<EXPRESS_API_KEY_ID>")]
        Express,
        [EntityValue("<WORKMANAGER_API_KEY_ID>")]
        WorkManager,
        [EntityValue("")]
        ThirdParty
    }
    public enum CustomAttributeType
    {
        Class,
        Method,
        Property,
        Field
    }
}
