/*
 * Empty base class for models that raise property-change notifications.
 */
using GalaSoft.MvvmLight;

namespace GALRANIA.Core.Common.Base
{
    public class BaseModel : ObservableObject
    {
        public BaseModel()
        {
        }
    }
}
