using Xamarin.Forms;

namespace Sidereal.Shared
{
    /// <summary>
    /// The common base of the pages that work out sidereal times.
    /// </summary>
    public class BasePage : ContentPage
    {
    }
}
