/*
 * Entry subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace SistemaComedor.Pages.CustomViews
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
