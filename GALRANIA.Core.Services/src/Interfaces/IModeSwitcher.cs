/*
 * Holds a settable Action callback alongside a ClickListener method.
 */
using System;

namespace GALRANIA.Core.Services.Interfaces
{
    public interface IModeSwitcher
    {
        Action CallBack { get; set; }
        void ClickListener();
    }
}
