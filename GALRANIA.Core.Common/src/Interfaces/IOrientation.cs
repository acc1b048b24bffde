/*
 * Coarse device orientation values and a contract that reports the current one.
 */
namespace GALRANIA.Core.Common.Interfaces
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait,
    }

    public interface IOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
