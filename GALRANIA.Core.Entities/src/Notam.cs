/*
 * Plain NOTAM record, not a Realm object: number, text, validity dates, level range, FIR, codes,
 * ICAO location and year.
 */
using System;

namespace GALRANIA.Core.Entities
{
    public class Notam
    {
        public String Number;
        public String Text;
        public DateTime FromDate;
        public DateTime ToDate;
        public int FromLevel;
        public int ToLevel;
        public String Fir;
        public String QCode;
        public String ECode;
        public String Icao;
        public String UniformAbbreviation;
        public int Year;
    }
}
