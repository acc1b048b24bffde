/*
 * Pairs a METAR string and a forecast, each with a presence flag.
 */
namespace GALRANIA.Core.Models
{
    public class WXModel
    {
        public string Metar { get; set; }

        public bool IsMetarExist => !string.IsNullOrWhiteSpace(Metar);

        public TAFModel Taf { get; set; }

        /// <summary>
        /// A non-null forecast counts as present even if its text is empty.
        /// </summary>
        public bool IsTafExist => Taf != null;

    }
}
