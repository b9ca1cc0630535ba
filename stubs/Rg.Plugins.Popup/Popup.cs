// Stand-in for Rg.Plugins.Popup's Popup class: the Android head calls
// Rg.Plugins.Popup.Popup.Init(this) from its activity. There is no native popup layer to set up
// here, so Init accepts any context object and does nothing.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(object context)
        {
        }
    }
}
