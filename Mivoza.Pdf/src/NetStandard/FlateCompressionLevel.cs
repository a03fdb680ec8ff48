namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Several names share a value: Level0 = NoCompression = 0, Level1 = BestSpeed = 1,
    /// Level6 = Default = 6, and Level9 = BestCompression = 9. Level2 is 2
    /// and Level3 is 3. A switch cannot have case labels for two aliased names.
    /// </summary>
    internal enum FlateCompressionLevel
    {
        NoCompression,
        Level0 = NoCompression,
        BestSpeed,
        Level1 = BestSpeed,
        Level2 = BestSpeed + 1,
        Level3 = BestSpeed + 2,
        Level4 = 4,
        Level5 = 5,
        Default = 6,
        Level6 = Default,
        Level7 = 7,
        Level8 = 8,
        BestCompression = 9,
        Level9 = BestCompression,
    }
}
