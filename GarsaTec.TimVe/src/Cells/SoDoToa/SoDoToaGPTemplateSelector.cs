/*
 * Picks a row template for each list item: a DMToaXeVatLy whose coach category can be read without
 * an exception gets the sodotoa_GP template, and every other item gets EmptyViewCell.
 */
using System;
using Infra.Common.Form.Helpers;
using GarsaTec.Common.Models;
using Xamarin.Forms;

namespace GarsaTec.TimVe.Cells.SoDoToa
{
    public class SoDoToaGPTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Built once in the constructor and returned for every matching item.
        /// </summary>
        private readonly DataTemplate soDoToaGPDataTemplate;
        private readonly DataTemplate emptyDataTemplate;

        public SoDoToaGPTemplateSelector()
        {
            soDoToaGPDataTemplate = new DataTemplate(typeof(sodotoa_GP));
            emptyDataTemplate = new DataTemplate(typeof(EmptyViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            
            if (item is DMToaXeVatLy toaxe)
            {
                try
                {
                    // The result is discarded; the call only tests the coach, and any exception
                    // sends the item to the empty template.
                    toaxe.ToaXe.GetCoachCategory();

                    // Rebinds the shared template's ParentContext to the container's current
                    // BindingContext on each selection.
                    soDoToaGPDataTemplate.SetBinding(sodotoa_GP.ParentContextProperty,
                        new Binding { Source = container.BindingContext, Path = "." });

                    return soDoToaGPDataTemplate;
                }
                catch (Exception)
                {
                    return emptyDataTemplate;
                }
            }

            return emptyDataTemplate;
        }
    }
}
