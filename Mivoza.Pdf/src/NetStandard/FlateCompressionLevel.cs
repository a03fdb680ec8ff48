namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Several names share a value: userDataSet = rootCancel = 0, variableSet = outputCount = 1,
    /// currentWindow = optionsHeader = 6, and activeReason = urlCollection = 9. lockInstance is 2
    /// and fontSet is 3. A switch cannot have case labels for two aliased names.
    /// </summary>
    internal enum FlateCompressionLevel
    {
        rootCancel,
        userDataSet = rootCancel,
        outputCount,
        variableSet = outputCount,
        lockInstance = outputCount + 1,
        fontSet = outputCount + 2,
        currentSyncObject = 4,
        generatorPosition = 5,
        optionsHeader = 6,
        currentWindow = optionsHeader,
        valuesAvailable = 7,
        messageMap = 8,
        urlCollection = 9,
        activeReason = urlCollection,
    }
}
