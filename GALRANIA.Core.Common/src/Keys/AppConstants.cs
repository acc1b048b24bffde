using GALRANIA.Core.Common.Keys.Enums;

namespace GALRANIA.Core.Common.Keys
{
    public static class AppConstants
    {
        /// <summary>
        /// Order of the document rows of a flight. Messages has its own button.
        /// </summary>
        public static readonly PdfDocType[] DocsOrder =
        {
            PdfDocType.ShortAtc,
            PdfDocType.Logstring,
            PdfDocType.Wx,
            PdfDocType.NotaMs,
            PdfDocType.Atc,
            PdfDocType.WindT,
            PdfDocType.Swx,
            PdfDocType.CrossSection,
            PdfDocType.UploadedDocuments,
            PdfDocType.CombineDocuments
        };

        public static string ClientId = "brarafen";
        public static string ClientKey = "brarafen-key";
    }
}
