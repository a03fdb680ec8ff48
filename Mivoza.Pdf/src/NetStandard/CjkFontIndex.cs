namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Members are contiguous from 0 to 30, with SinoTypeSongLightItalic at 30. childWindow is an alias
    /// of MonotypeHeiMediumBold, both equal to 21. As a result, ToString on 21 may return either name, and
    /// no switch can list both.
    /// </summary>
    internal enum CjkFontIndex
    {
        HeiseiKakuGothicW5,
        HeiseiKakuGothicW5Bold,
        HeiseiKakuGothicW5Italic,
        HeiseiKakuGothicW5BoldItalic = HeiseiKakuGothicW5Italic + 1,
        HeiseiMinchoW3 = HeiseiKakuGothicW5Italic + 2,
        HeiseiMinchoW3Bold,
        HeiseiMinchoW3Italic,
        HeiseiMinchoW3BoldItalic,
        KozMinProVIRegular,
        KozMinProVIRegularBold,
        KozMinProVIRegularItalic,
        KozMinProVIRegularBoldItalic,
        HanyangSystemsGothicMedium,
        HanyangSystemsGothicMediumBold,
        HanyangSystemsGothicMediumItalic,
        HanyangSystemsGothicMediumBoldItalic,
        HanyangSystemsShinMyeongJoMedium,
        HanyangSystemsShinMyeongJoMediumBold,
        HanyangSystemsShinMyeongJoMediumItalic,
        HanyangSystemsShinMyeongJoMediumBoldItalic,
        MonotypeHeiMedium,
        MonotypeHeiMediumBold,
        MonotypeHeiMediumItalic,
        MonotypeHeiMediumBoldItalic,
        MonotypeSungLight,
        MonotypeSungLightBold,
        MonotypeSungLightItalic,
        MonotypeSungLightBoldItalic,
        SinoTypeSongLight,
        SinoTypeSongLightBold,
        SinoTypeSongLightItalic,
        childWindow = MonotypeHeiMediumBold
    }
}
