using System;
using GALRANIA.Core.Extentions;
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
            return Text.Translate();
        }
    }
}
