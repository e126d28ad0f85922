using Infra.Common.Form.Helpers;
using Xamarin.Forms;

namespace GarsaTec.Models
{
    /// <summary>
    /// One row of the personal menu: the page name it opens (or an action key), its
    /// translation key and its FontAwesome glyph.
    /// </summary>
    public class MenuItemModel
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string IconSource { get; set; }
        public string TitleTranslated => TranslateExtension.GetStringTransplated(Title);
        public Color ItemTextColor { get; set; } = Color.Black;
    }
}
