using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    /// <summary>
    /// The cell shown where a coach has no seat map.
    /// </summary>
    public class EmptyViewCell : ViewCell
    {
        public EmptyViewCell()
        {
            View = new StackLayout();
        }
    }
}
