/*
 * Builds a URI string for a third-party app from a FlightDto.
 */
using GALRANIA.Core.Dtos;
using System.Runtime.CompilerServices;

namespace BraraFen.Standard.Interfaces
{
    public interface IThirdPartyUriProvider
    {
        string GetGarminPilotUri(FlightDto flight);
    }
}
