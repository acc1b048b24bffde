namespace BraraFenForms.Helper
{
    /// <summary>
    /// The operating system theme ("Dark" or "Light"), set when the app starts or resumes.
    /// </summary>
    public static class ThemeHelper
    {
        public static string SystemTheme { get; set; }
    }
}
