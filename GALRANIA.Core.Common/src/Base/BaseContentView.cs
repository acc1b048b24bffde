using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GALRANIA.Core.Common.Base
{
    public class BaseContentView : ContentView
    {
        /// <summary>
        /// A view has no appearing event, so attaching it to a parent stands in for one; removal
        /// from the parent does not count. BindingContext must already be set by then.
        /// </summary>
        protected override void OnParentSet()
        {
            if (Parent != null && BindingContext is BaseViewModel vm)
            {
                vm.Navigation = Navigation;
                vm.OnAppearing();
            }

            base.OnParentSet();
        }
    }
}
