/*
 * Three static classes of string constants build namespace URIs from a root plus one path segment
 * per area, with a few nested under AssetRegister or SharedConfiguration. Areas and Schemas share
 * a root, because Schemas.Root is defined as Areas.Root, so same-named members in the two give
 * identical strings; Contracts has its own root. All are const, so their values are compiled into
 * the code that uses them, and a change here only reaches callers once those are rebuilt.
 */
namespace VelnoVel.Namespaces
{
    public static class Areas
    {
        /// <summary>
        /// The only Areas member not built from Root, and it has no counterpart in Contracts or
        /// Schemas.
        /// </summary>
        public const string WSI18N = "http://www.w3.org/2005/09/ws-i18n";
        public const string Root = "http://schemas.pragmaproducts.com/synedex";
        public const string Staff = Root + "/Staff";
        public const string System = Root + "/System";
        public const string Profiles = Root + "/Profiles";
        public const string TreeViews = Root + "/TreeViews";
        public const string DataDictionary = Root + "/DataDictionary";
        public const string MaintenanceManager = Root + "/MaintenanceManager";
        public const string MaterialManager = Root + "/MaterialManager";     
        public const string SharedConfiguration = Root + "/SharedConfiguration";
        public const string Common = Root + "/Common";
        public const string AnalysisAndMonitoring = Root + "/AnalysisAndMonitoring";
        public const string AssetCarePlan = Root + "/AssetCarePlan";
        public const string AssetRegister = Root + "/AssetRegister";
        public const string Financials = Root + "/Financials";

        /// <summary>
        /// Built on AssetRegister rather than Root, so AssetRegisterAssets is Root +
        /// "/AssetRegister" + "/Assets"; changing the AssetRegister segment moves all three of
        /// these values.
        /// </summary>
        public const string AssetRegisterOptions = AssetRegister + "/Options";
        public const string AssetRegisterAssetTypes = AssetRegister + "/AssetTypes";
        public const string AssetRegisterAssets = AssetRegister + "/Assets";
        public const string PerformanceManager = Root + "/PerformanceManager";
        /// <summary>
        /// Nested under SharedConfiguration, giving Root + "/SharedConfiguration/Notifications".
        /// </summary>
        public const string Notifications = SharedConfiguration + "/Notifications"; 
    }

    /// <summary>
    /// Same member names and path segments as Areas, minus WSI18N, but over a different root, so
    /// each value here differs from the same-named Areas value.
    /// </summary>
    public static class Contracts
    {
        public const string Root = "http://contracts.pragmaproducts.com/synedex";
        public const string System = Root + "/System";
        public const string Staff = Root + "/Staff";
        public const string Profiles = Root + "/Profiles";
        public const string TreeViews = Root + "/TreeViews";
        public const string DataDictionary = Root + "/DataDictionary";
        public const string MaintenanceManager = Root + "/MaintenanceManager";
        public const string MaterialManager = Root + "/MaterialManager";
        public const string SharedConfiguration = Root + "/SharedConfiguration";
        public const string Common = Root + "/Common";
        public const string AnalysisAndMonitoring = Root + "/AnalysisAndMonitoring";
        public const string AssetCarePlan = Root + "/AssetCarePlan";
        public const string AssetRegister = Root + "/AssetRegister";
        public const string Financials = Root + "/Financials";

        public const string AssetRegisterOptions = AssetRegister + "/Options";
        public const string AssetRegisterAssetTypes = AssetRegister + "/AssetTypes";
        public const string AssetRegisterAssets = AssetRegister + "/Assets";
        public const string PerformanceManager = Root + "/PerformanceManager";
        public const string Notifications = SharedConfiguration + "/Notifications"; 
    }


    /// <summary>
    /// Holds a single fault name, a plain string not derived from any root.
    /// </summary>
    public static class Faults
    {
        public const string SyneDexServiceFault = "SyneDexServiceFault";
    }

    /// <summary>
    /// Repeats every Areas suffix itself and shares only the root, so an area added or renamed in
    /// Areas has to be mirrored here to stay in step.
    /// </summary>
    public static class Schemas
    {
        /// <summary>
        /// Defined from Areas.Root, so changing that one constant moves every Schemas value as
        /// well.
        /// </summary>
        public const string Root = Namespaces.Areas.Root;
        public const string System = Root + "/System";
        public const string Staff = Root + "/Staff";
        public const string Profiles = Root + "/Profiles";
        public const string TreeViews = Root + "/TreeViews";
        public const string DataDictionary = Root + "/DataDictionary";
        public const string MaintenanceManager = Root + "/MaintenanceManager";
        public const string MaterialManager = Root + "/MaterialManager";
        public const string SharedConfiguration = Root + "/SharedConfiguration";
        public const string Common = Root + "/Common";
        public const string AnalysisAndMonitoring = Root + "/AnalysisAndMonitoring";
        public const string AssetCarePlan = Root + "/AssetCarePlan";
        public const string AssetRegister = Root + "/AssetRegister";
        public const string Financials = Root + "/Financials";

        public const string AssetRegisterOptions = AssetRegister + "/Options";
        public const string AssetRegisterAssetTypes = AssetRegister + "/AssetTypes";
        public const string AssetRegisterAssets = AssetRegister + "/Assets";
        public const string PerformanceManager = Root + "/PerformanceManager";
        public const string Notifications = SharedConfiguration + "/Notifications"; 
    }
}
