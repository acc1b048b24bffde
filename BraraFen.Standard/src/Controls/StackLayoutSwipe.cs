/*
 * Stack layout whose swipe and tap handlers fire only when other code calls its Custom methods; it
 * recognizes no gestures itself.
 */
using System;
using Xamarin.Forms;

namespace BraraFen.Standard.Controls
{
    public class StackLayoutSwipe : StackLayout
    {
        /// <summary>
        /// Plain delegate fields, not events, so assigning one replaces any earlier handler.
        /// </summary>
        public EventHandler OnSwipeLeft;
        public EventHandler OnSwipeRight;
        public EventHandler OnTap;

        public StackLayoutSwipe()
        {
        }

        public void SwipeRightCustom()
        {
            this.OnSwipeRight?.Invoke(this, System.EventArgs.Empty);
        }

        public void SwipeLeftCustom()
        {
            this.OnSwipeLeft?.Invoke(this, System.EventArgs.Empty);
        }

        public void TapCustom()
        {
            this.OnTap?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
