using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard
{
    /// <summary>
    /// {i18n:Translate key}: the AppResource text of the key, or the key itself when the resources
    /// have no such text.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return GALRANIA.Core.Extentions.TranslateExt.Translate(Text);
        }
    }
}

namespace GALRANIA.Core.Extentions
{
    using BraraFen.Standard;

    public static class TranslateExt
    {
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
