namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Members are contiguous from 0 to 30, with versionCollection at 30. childWindow is an alias
    /// of wrapperCount, both equal to 21. As a result, ToString on 21 may return either name, and
    /// no switch can list both.
    /// </summary>
    internal enum CjkFontIndex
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
        currentLine,
        categoryEnabled,
        fontMap,
        colorList,
        activePath,
        nextPath,
        reasonCount,
        versionCollection,
        childWindow = wrapperCount
    }
}
