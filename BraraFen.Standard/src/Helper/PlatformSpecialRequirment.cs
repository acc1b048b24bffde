namespace BraraFenForms.Helper
{
    public static class PlatformSpecialRequirment
    {
        /// <summary>
        /// Factor applied to a measured text height to get a grid row height. The platform measures
        /// the line height with its own padding, so the row takes it as it is.
        /// </summary>
        public static double GetTextHightInGrid()
        {
            return 1.0;
        }
    }
}
