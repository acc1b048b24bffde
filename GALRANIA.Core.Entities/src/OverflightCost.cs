/*
 * Groups per-FIR overflight cost entries with one currency string for the set.
 */
namespace GALRANIA.Core.Entities
{
    public class OverflightCost
    {
        public FirOverflightCost[] Cost
        {
            get;
            set;
        }

        public string Currency
        {
            get;
            set;
        }
    }
}
