namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Kind of a stored document; the value is kept in DbPdf.DocType and in file names. Each value
    /// is declared first under the name of its "doc_title_" resource key (ToString gives that
    /// name), then under the other spellings callers use.
    /// </summary>
    public enum PdfDocType
    {
        ShortAtc,
        itinerary = ShortAtc,
        Logstring,
        logstring = Logstring,
        Messages,
        messages = Messages,
        Wx,
        wx = Wx,
        NotaMs,
        notams = NotaMs,
        Atc,
        atc = Atc,
        WindT,
        wx_rs = WindT,
        Swx,
        SWC = Swx,
        CrossSection,
        CS = CrossSection,
        UploadedDocuments,
        UploadedDocs = UploadedDocuments,
        upload = UploadedDocuments,
        CombineDocuments,
        CombinedDocs = CombineDocuments,
        combineDocTypes = CombineDocuments,
        AirportDocuments,
        AirportCharts
    }
}
