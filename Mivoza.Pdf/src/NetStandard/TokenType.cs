namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The explicit values 3 and 4 match implicit numbering, so the members are contiguous from 0
    /// to 23. For example, fontSet is 5, activeReason is 13, and currentLine is 23.
    /// </summary>
    internal enum TokenType
    {
        rootCancel,
        userDataSet,
        outputCount,
        variableSet = outputCount + 1,
        lockInstance = outputCount + 2,
        fontSet,
        currentSyncObject,
        generatorPosition,
        optionsHeader,
        currentWindow,
        valuesAvailable,
        messageMap,
        urlCollection,
        activeReason,
        propStoreAvailable,
        parentFont,
        pathCache,
        categoryID,
        currentData,
        windowMap,
        uriEnabled,
        wrapperCount,
        parentPath,
        currentLine
    }
}
