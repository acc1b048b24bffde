/*
 * Carries one FIR name with its integer distance and cost, as public fields.
 */
namespace GALRANIA.Core.Dtos
{
    using GALRANIA.Core.Dtos.Base;

    public class FirOverflightCostDto : BaseDtoModel
    {
        public string Fir;

        public int Distance;

        public int Cost;
    }
}
