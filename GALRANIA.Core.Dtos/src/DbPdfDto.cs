/*
 * Holds the stored record of one downloaded PDF: its flight, document type, file name and times.
 * The file path is rebuilt from FlightId, DocType and DownloadTime on every read.
 */
namespace GALRANIA.Core.Dtos
{
    using System;

    using GALRANIA.Core.Common.Keys;

    public class DbPdfDto
    {
        public string Id { get; set; }

        public int FlightId { get; set; }

        public int DocType { get; set; }

        public string FileName { get; set; }

        public DateTimeOffset DownloadTime { get; set; }

        /// <summary>
        /// With FlightId 12 and DocType 3, the path is "12_3_" followed by DownloadTime in
        /// CommonConstants.DefaultDateTimeFormat and then ".pdf".
        /// </summary>
        public string FilePath => this.FilePathMaskDoDelete + this.DownloadTime.ToString(CommonConstants.DefaultDateTimeFormat) + ".pdf";

        /// <summary>
        /// Every path built for the same FlightId and DocType starts with this prefix, whatever the
        /// DownloadTime.
        /// </summary>
        public string FilePathMaskDoDelete => this.FlightId.ToString() + "_" + this.DocType.ToString() + "_";

        public DateTimeOffset CreatedDate { get; set; }
    }
}
