/*
 * Pairs a PdfDocType with a date; IPdfRepository.GetStoredPdf returns it.
 */
using GALRANIA.Core.Common.Keys.Enums;
using System;

namespace GALRANIA.Core.DAL.Interfaces
{
    public class PdfDocTypeWithDate
    {
        public PdfDocType DocType { get; set; }

        public DateTimeOffset LocalDate { get; set; }
    }
}
