using Xamarin.Forms;

namespace CyvaZa.Services
{
    /// <summary>
    /// Adds no members, so it behaves exactly as StackLayout.
    /// </summary>
    public class BindableStackLayout : StackLayout
    {
    }
}
