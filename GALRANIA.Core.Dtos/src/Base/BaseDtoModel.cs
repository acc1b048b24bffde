/*
 * Base class that gives subclasses MVVM Light's property-change notification through
 * ObservableObject.
 */
using GalaSoft.MvvmLight;

namespace GALRANIA.Core.Dtos.Base
{
    public class BaseDtoModel: ObservableObject
    {
        public BaseDtoModel()
        {
        }
    }
}
