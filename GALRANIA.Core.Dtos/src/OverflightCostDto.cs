/*
 * Groups per-FIR overflight cost entries in one array that shares a single currency string.
 */
namespace GALRANIA.Core.Dtos
{
    using GALRANIA.Core.Dtos.Base;

    public class OverflightCostDto : BaseDtoModel
    {
        public FirOverflightCostDto[] Cost { get; set; }

        public string Currency { get; set; }
    }
}
