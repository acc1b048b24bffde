/*
 * Walks up a visual element's ancestors and returns the nearest Page, or null when the element is
 * null or has no Page above it.
 */
using Xamarin.Forms;

namespace GALRANIA.Core.Common.Extensions
{
    public static class ViewExtensions
    {
        public static Page GetParentPage(this VisualElement element)
        {
            if (element != null)
            {
                var p = element.Parent;

                while (p != null)
                {
                    if (p is Page)
                        return p as Page;

                    p = p.Parent;
                }
            }

            return null;
        }
    }
}
