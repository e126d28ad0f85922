/*
 * A routing effect that resolves, by the id passed to the base constructor, to a platform effect
 * registered under that id.
 */
using Xamarin.Forms;

namespace GarsaTec.CheckOut.Effects
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("vn.welsavo.fts.fetms.NoShiftEffect")
        {
        }
    }
}
