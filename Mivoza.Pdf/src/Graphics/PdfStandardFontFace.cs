namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Latin faces use 0 to 13. Helvetica, Times Roman and Courier each take four consecutive
    /// values in the order regular, bold, italic, bold italic, followed by Symbol at 12 and
    /// ZapfDingbats at 13. The CJK faces start at an explicit 100, leaving room to add Latin faces
    /// without moving the CJK values. The CJK faces form eight families of four values in the same
    /// style order, running from 100 to 131. For example, HeiseiKakuGothicW5Bold is 101 and
    /// SinoTypeSongLightBoldItalic is 131. For these faces, (value - 100) % 4 gives the style: 0
    /// regular, 1 bold, 2 italic, 3 bold italic. Inserting a member anywhere renumbers every member
    /// after it.
    /// </summary>
    public enum PdfStandardFontFace
    {
        /// <summary>
        /// Helvetica.
        /// </summary>
        Helvetica,
        /// <summary>
        /// Helvetica Bold.
        /// </summary>
        HelveticaBold,
        /// <summary>
        /// Helvetica Italic.
        /// </summary>
        HelveticaItalic,
        /// <summary>
        /// Helvetica Bold Italic.
        /// </summary>
        HelveticaBoldItalic,
        /// <summary>
        /// Times Roman.
        /// </summary>
        TimesRoman,
        /// <summary>
        /// Times Roman Bold.
        /// </summary>
        TimesRomanBold,
        /// <summary>
        /// Times Roman Italic.
        /// </summary>
        TimesRomanItalic,
        /// <summary>
        /// Times Roman Bold Italic.
        /// </summary>
        TimesRomanBoldItalic,
        /// <summary>
        /// Courier.
        /// </summary>
        Courier,
        /// <summary>
        /// Courier Bold.
        /// </summary>
        CourierBold,
        /// <summary>
        /// Courier Italic.
        /// </summary>
        CourierItalic,
        /// <summary>
        /// Courier Bold Italic.
        /// </summary>
        CourierBoldItalic,
        /// <summary>
        /// Symbol.
        /// </summary>
        Symbol,
        /// <summary>
        /// Zapf Dingbats.
        /// </summary>
        ZapfDingbats,
        /// <summary>
        /// Heisei Kaku Gothic W5.
        /// </summary>
        HeiseiKakuGothicW5 = 100,
        /// <summary>
        /// Heisei Kaku Gothic W5 Bold.
        /// </summary>
        HeiseiKakuGothicW5Bold,
        /// <summary>
        /// Heisei Kaku Gothic W5 Italic.
        /// </summary>
        HeiseiKakuGothicW5Italic,
        /// <summary>
        /// Heisei Kaku Gothic W5 Bold Italic.
        /// </summary>
        HeiseiKakuGothicW5BoldItalic,
        /// <summary>
        /// Heisei Mincho W3.
        /// </summary>
        HeiseiMinchoW3,
        /// <summary>
        /// Heisei Mincho W3 Bold.
        /// </summary>
        HeiseiMinchoW3Bold,
        /// <summary>
        /// Heisei Mincho W3 Italic.
        /// </summary>
        HeiseiMinchoW3Italic,
        /// <summary>
        /// Heisei Mincho W3 Bold Italic.
        /// </summary>
        HeiseiMinchoW3BoldItalic,
        /// <summary>
        /// Koz Min Pro VI Regular.
        /// </summary>
        KozMinProVIRegular,
        /// <summary>
        /// Koz Min Pro VI Regular Bold.
        /// </summary>
        KozMinProVIRegularBold,
        /// <summary>
        /// Koz Min Pro VI Regular Italic.
        /// </summary>
        KozMinProVIRegularItalic,
        /// <summary>
        /// Koz Min Pro VI Regular Bold Italic.
        /// </summary>
        KozMinProVIRegularBoldItalic,
        /// <summary>
        /// HYGoThic-Medium.
        /// </summary>
        HanyangSystemsGothicMedium,
        /// <summary>
        /// HYGoThic-Medium Bold.
        /// </summary>
        HanyangSystemsGothicMediumBold,
        /// <summary>
        /// HYGoThic-Medium Italic.
        /// </summary>
        HanyangSystemsGothicMediumItalic,
        /// <summary>
        /// HYGoThic-Medium Bold Italic.
        /// </summary>
        HanyangSystemsGothicMediumBoldItalic,
        /// <summary>
        /// HYSMyeongJo-Medium.
        /// </summary>
        HanyangSystemsShinMyeongJoMedium,
        /// <summary>
        /// HYSMyeongJo-Medium Bold.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumBold,
        /// <summary>
        /// HYSMyeongJo-Medium Italic.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumItalic,
        /// <summary>
        /// HYSMyeongJo-Medium Bold Italic.
        /// </summary>
        HanyangSystemsShinMyeongJoMediumBoldItalic,
        /// <summary>
        /// Monotype Hei Medium.
        /// </summary>
        MonotypeHeiMedium,
        /// <summary>
        /// Monotype Hei Medium Bold.
        /// </summary>
        MonotypeHeiMediumBold,
        /// <summary>
        /// Monotype Hei Medium Italic.
        /// </summary>
        MonotypeHeiMediumItalic,
        /// <summary>
        /// Monotype Hei Medium Bold Italic.
        /// </summary>
        MonotypeHeiMediumBoldItalic,
        /// <summary>
        /// Monotype Sung Light.
        /// </summary>
        MonotypeSungLight,
        /// <summary>
        /// Monotype Sung Light Bold.
        /// </summary>
        MonotypeSungLightBold,
        /// <summary>
        /// Monotype Sung Light Italic.
        /// </summary>
        MonotypeSungLightItalic,
        /// <summary>
        /// Monotype Sung Light Bold Italic.
        /// </summary>
        MonotypeSungLightBoldItalic,
        /// <summary>
        /// STSong Light.
        /// </summary>
        SinoTypeSongLight,
        /// <summary>
        /// STSong Light Bold.
        /// </summary>
        SinoTypeSongLightBold,
        /// <summary>
        /// STSong Light Italic.
        /// </summary>
        SinoTypeSongLightItalic,
        /// <summary>
        /// STSong Light Bold Italic.
        /// </summary>
        SinoTypeSongLightBoldItalic,
    }
}
