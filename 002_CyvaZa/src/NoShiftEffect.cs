using Xamarin.Forms;

namespace CyvaZa
{
    public class NoShiftEffect : RoutingEffect
    {
        /// <summary>
        /// This id must equal the platform effect's group name and effect name exactly.
        /// </summary>
        public NoShiftEffect() : base("CyvaZa.NoShiftEffect")
        {
        }
    }
}
