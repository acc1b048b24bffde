/*
 * Contract for view models told when their page appears and disappears.
 */
namespace GALRANIA.Core.Common.Interfaces
{
    interface IBaseViewModel
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
