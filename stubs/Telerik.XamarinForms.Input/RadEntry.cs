// Stand-in for Telerik's RadEntry (Telerik.XamarinForms.Input): the app uses only Text, TextChanged
// and Completed, which a plain Entry provides.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
    }
}
