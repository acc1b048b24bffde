using GALRANIA.Core.Common.Base;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    /// <summary>
    /// Help texts, opened from the login page and the side menu.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : BaseContentPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
