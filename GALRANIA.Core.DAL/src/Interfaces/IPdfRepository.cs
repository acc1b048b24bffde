/*
 * Contract for storing flight PDFs and for finding, deleting or checking them by flight id and
 * PdfDocType.
 */
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Entities;
using System;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IPdfRepository
    {
        Task InsertOrUpdatePdf(DbPdf dbPdf);

        Task<string> GetStoredPdfPath(int flightId, PdfDocType docType);

        Task<string> GetStoredPdfPathMaskDelete(int flightId, PdfDocType docType);

        Task<bool> DeletePdf(int flightId, PdfDocType docType);

        Task<PdfDocTypeWithDate> GetStoredPdf(int flightId, PdfDocType docType);

        /// <summary>
        /// Takes the document type before the id, the reverse of the order the other members use.
        /// </summary>
        Task<(bool downloadedExists, DateTime? downloadDate)> CheckDocExists(PdfDocType docType, int passedItemId);
    }
}
