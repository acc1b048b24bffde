using BraraFen.Standard;

namespace GALRANIA.Core.Extentions
{
    public static class TranslateExt
    {
        /// <summary>
        /// The AppResource text of the key, or the key itself when the resources have no such text.
        /// </summary>
        public static string Translate(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            return AppResource.ResourceManager.GetString(key, AppResource.Culture) ?? key;
        }
    }
}
