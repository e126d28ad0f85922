/*
 * Maps each coach in the seat-map list to one of eleven cell templates, all built once in the
 * constructor and reused for every item. OnSelectTemplate turns the item's ToaXe code into a
 * layout category with GetCoachCategory. GetTemplate then switches that category to a template
 * paired with its view's parent-context property. That property's binding on the returned template
 * is then pointed at the list container's binding context.
 */
using System;
using Infra.Common.Form.Helpers;
using GarsaTec.Common.Models;
using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    /// <summary>
    /// Picks the seat-map cell of a coach by the layout category of its coach type code
    /// (DMToaXeVatLy.ToaXe). Categories without a cell of their own get the cell of the nearest
    /// kind: soft seats the 56-seat map, hard seats the C70 or Br124 map, berths the four-berth
    /// map. Items that are not DMToaXeVatLy, and codes that name no coach type, get the empty cell.
    /// </summary>
    public class SoDoToaTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is shared by every coach that maps to it; the selector creates no
        /// templates after construction, so a binding set on one affects all cells built from it.
        /// </summary>
        private readonly DataTemplate ngoiMem56DataTemplate;
        private readonly DataTemplate ngoiMemA2TDataTemplate;
        private readonly DataTemplate ngoiMemA2T80LDataTemplate;
        private readonly DataTemplate ngoiMemA2THLDataTemplate;
        private readonly DataTemplate ngoiMemA44LDataTemplate;
        private readonly DataTemplate ngoiCungC70DataTemplate;
        private readonly DataTemplate ngoiCungBr124DataTemplate;
        private readonly DataTemplate namKhoang4An20DataTemplate;
        private readonly DataTemplate namKhoang4An22LDataTemplate;
        private readonly DataTemplate namKhoang4An22LGDataTemplate;
        /// <summary>
        /// Returned for items that are not coaches, for failed category lookups and for unmatched
        /// categories; it is never paired with a parent-context property.
        /// </summary>
        private readonly DataTemplate emptyDataTemplate;

        public SoDoToaTemplateSelector()
        {
            ngoiMem56DataTemplate = new DataTemplate(typeof(sodotoa_ngoimem56));
            ngoiMemA2TDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T));
            ngoiMemA2T80LDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2T80L));
            ngoiMemA2THLDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA2THL));
            ngoiMemA44LDataTemplate = new DataTemplate(typeof(sodotoa_ngoimemA44L));
            ngoiCungC70DataTemplate = new DataTemplate(typeof(sodotoa_ngoicungC70));
            ngoiCungBr124DataTemplate = new DataTemplate(typeof(sodotoa_ngoicungbr124));
            namKhoang4An20DataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An20));
            namKhoang4An22LDataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An22L));
            namKhoang4An22LGDataTemplate = new DataTemplate(typeof(sodotoa_namkhoang4_An22LG));
            emptyDataTemplate = new DataTemplate(typeof(EmptyViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DMToaXeVatLy toaxe)
            {
                (DataTemplate template, BindableProperty parentContextProperty) cell;
                // Any exception from classifying the ToaXe code or from GetTemplate falls back to
                // the empty cell rather than breaking the list.
                try
                {
                    cell = GetTemplate(toaxe.ToaXe.GetCoachCategory());
                }
                catch (Exception)
                {
                    return emptyDataTemplate;
                }
                // Only the default case of GetTemplate returns a null property, so the empty cell
                // is handed back without a binding.
                if (cell.parentContextProperty != null)
                {
                    // The binding is set on the shared template, so every coach cell links to the
                    // list's context, the detail page's view model.
                    cell.template.SetBinding(cell.parentContextProperty,
                        new Binding { Source = container.BindingContext, Path = "." });
                }
                return cell.template;
            }

            return emptyDataTemplate;
        }

        /// <summary>
        /// Returns a template together with the bindable property through which its view gets the
        /// list's context; each pair must name the same view type, since the property is bound on
        /// that template.
        /// </summary>
        private (DataTemplate, BindableProperty) GetTemplate(ToaXeExtensions.CoachCategory category)
        {
            switch (category)
            {
                // For example, a coach whose category is ChairSoftCDCode falls through these three
                // labels and gets the 56-seat template with sodotoa_ngoimem56's parent-context
                // property.
                case ToaXeExtensions.CoachCategory.ChairSoftCode56:
                case ToaXeExtensions.CoachCategory.ChairSoftCode:
                case ToaXeExtensions.CoachCategory.ChairSoftCDCode:
                    return (ngoiMem56DataTemplate, sodotoa_ngoimem56.ParentContextProperty);
                // Four A2T variants, including the 108-seat and 84L ones, share the plain A2T
                // view.
                case ToaXeExtensions.CoachCategory.ChairSoftA2TCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2T108Code:
                case ToaXeExtensions.CoachCategory.ChairSoftA2T84LCode:
                case ToaXeExtensions.CoachCategory.ChairSoftA2TTLCode:
                    return (ngoiMemA2TDataTemplate, sodotoa_ngoimemA2T.ParentContextProperty);
                // Each of these three soft-seat categories has its own view and property.
                case ToaXeExtensions.CoachCategory.ChairSoftA2T80LCode:
                    return (ngoiMemA2T80LDataTemplate, sodotoa_ngoimemA2T80L.ParentContextProperty);
                case ToaXeExtensions.CoachCategory.ChairSoftA2THLCode:
                    return (ngoiMemA2THLDataTemplate, sodotoa_ngoimemA2THL.ParentContextProperty);
                case ToaXeExtensions.CoachCategory.ChairSoftA44LCode:
                    return (ngoiMemA44LDataTemplate, sodotoa_ngoimemA44L.ParentContextProperty);
                // Plain hard seats and the NCKC category share the C70 view.
                case ToaXeExtensions.CoachCategory.ChairHardC70Code:
                case ToaXeExtensions.CoachCategory.ChairHardCode:
                case ToaXeExtensions.CoachCategory.ChairHardNCKCCode:
                    return (ngoiCungC70DataTemplate, sodotoa_ngoicungC70.ParentContextProperty);
                // The Br104 category reuses the Br124 view.
                case ToaXeExtensions.CoachCategory.ChairHardBr124Code:
                case ToaXeExtensions.CoachCategory.ChairHardBr104Code:
                    return (ngoiCungBr124DataTemplate, sodotoa_ngoicungbr124.ParentContextProperty);
                // Five berth categories, including the six-berth ones and 24L2V, all use the An20
                // four-berth view.
                case ToaXeExtensions.CoachCategory.Bed20Code:
                case ToaXeExtensions.CoachCategory.Bed4Code:
                case ToaXeExtensions.CoachCategory.Bed24L2VCode:
                case ToaXeExtensions.CoachCategory.Bed6Code:
                case ToaXeExtensions.CoachCategory.Bed6BDCode:
                    return (namKhoang4An20DataTemplate, sodotoa_namkhoang4_An20.ParentContextProperty);
                // The 22L and 22LG berth categories each have a view of their own.
                case ToaXeExtensions.CoachCategory.Bed22LCode:
                    return (namKhoang4An22LDataTemplate, sodotoa_namkhoang4_An22L.ParentContextProperty);
                case ToaXeExtensions.CoachCategory.Bed22LGCode:
                    return (namKhoang4An22LGDataTemplate, sodotoa_namkhoang4_An22LG.ParentContextProperty);
                // Any category without a label here, including new enum values, gets the empty
                // cell and no property to bind.
                default:
                    return (emptyDataTemplate, null);
            }
        }
    }
}
