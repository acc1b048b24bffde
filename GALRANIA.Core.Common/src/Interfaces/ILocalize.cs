/*
 * Platform contract to read and set the current culture.
 */
using System.Globalization;

namespace GALRANIA.Core.Common.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
