/*
 * Keeps records of downloaded PDF documents per flight and document type. Every lookup queries by
 * the same flight id and doc type, compared as an int, and takes the first match. The read methods
 * map through AutoMapper to DbPdfDto, and CheckDocExists builds on GetStoredPdf.
 */
using AutoMapper;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.DAL.DALUtils;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class DbPdfDal : Repository<DbPdf>, IPdfRepository
    {
        private readonly IMapper _mapper;
        public DbPdfDal(IMapper mapper) => _mapper = mapper;    

        public async Task InsertOrUpdatePdf(DbPdf dbPdf)
        {
            await InsertOrUpdateAsync(dbPdf, true);
        }

        public async Task<string> GetStoredPdfPath(int flightId, PdfDocType docType)
        {
            var dbPdf = await this.GetWithPredicateMap<DbPdf, Dtos.DbPdfDto>(_mapper, pdf => pdf.FlightId == flightId && pdf.DocType == (int)docType);
            var dbPdfDto = System.Linq.Enumerable.FirstOrDefault(dbPdf);
            // An absent record yields an empty string rather than null.
            return dbPdfDto != null ? dbPdfDto.FilePath : string.Empty;
        }

        public async Task<string> GetStoredPdfPathMaskDelete(int flightId, PdfDocType docType)
        {
            var dbPdf = await this.GetWithPredicateMap<DbPdf, Dtos.DbPdfDto>(_mapper, pdf => pdf.FlightId == flightId && pdf.DocType == (int)docType);
            var dbPdfDto = System.Linq.Enumerable.FirstOrDefault(dbPdf);
            return dbPdfDto != null ? dbPdfDto.FilePathMaskDoDelete : string.Empty;
        }

        public async Task<bool> DeletePdf(int flightId, PdfDocType docType)
        {
            var dbPdfs = await this.GetWithPredicateMap<DbPdf, DbPdf>(_mapper, pdf => pdf.FlightId == flightId && pdf.DocType == (int)docType);
            var item = System.Linq.Enumerable.FirstOrDefault(dbPdfs);
            // Returns false without removing anything when no record matches; otherwise returns
            // the result of Remove on a deep copy of the mapped record.
            return item != null && await Remove(item.DeepCopy());
        }

        public async Task<PdfDocTypeWithDate> GetStoredPdf(int flightId, PdfDocType docType)
        {
            var dbPdf = await this.GetWithPredicateMap<DbPdf, Dtos.DbPdfDto>(_mapper, pdf => pdf.FlightId == flightId && pdf.DocType == (int)docType);
            var dbPdfDto = System.Linq.Enumerable.FirstOrDefault(dbPdf);
            if (dbPdfDto != null)
            {
                // The stored int is parsed back through its string form, so a stored 2 gives the
                // PdfDocType whose value is 2.
                return new PdfDocTypeWithDate { DocType = (PdfDocType)System.Enum.Parse(typeof(PdfDocType), dbPdfDto.DocType.ToString()), LocalDate = dbPdfDto.DownloadTime };
            }

            return null;
        }

        /// <summary>
        /// Reports false and a null date when no record exists; otherwise reports true and the
        /// record's download time converted to UTC.
        /// </summary>
        public async Task<(bool downloadedExists, System.DateTime? downloadDate)> CheckDocExists(PdfDocType docType, int passedItemId)
        {
            var downloadedExists = false;
            System.DateTime? downloadDate = null;
            var doc = await GetStoredPdf(passedItemId, docType);
            if (doc != null)
            {
                downloadedExists = true;
                downloadDate = doc.LocalDate.UtcDateTime;
            }
            return (downloadedExists, downloadDate);
        }
    }
}
