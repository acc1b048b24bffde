/*
 * Device orientation values with fixed numbers, including face up and face down.
 */
namespace GALRANIA.Core.Common.Keys
{
    public enum Orientation
    {
        FaceUp = 0,
        Portrait = 1,
        Unknown = 2,
        FaceDown = 3,
        LandscapeLeft = 4,
        LandscapeRight = 5,
        PortraitUpsideDown = 6
    }
}
