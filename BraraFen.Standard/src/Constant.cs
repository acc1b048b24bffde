namespace BraraFen.Standard
{
    /// <summary>
    /// Platform names as Device.RuntimePlatform gives them.
    /// </summary>
    public static class Constant
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
    }
}
