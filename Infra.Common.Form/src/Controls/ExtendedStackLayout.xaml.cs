/*
 * A StackLayout that builds one child view per item of a bound collection, creating each through
 * ItemTemplate. Assigning ItemsSource rebuilds all children. If the collection raises change
 * notifications, the layout subscribes so that later adds, removes and resets edit Children in
 * place. Only ItemsSource changes trigger this work; ItemTemplate has no change callback, so it
 * has to be set before items arrive.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Infra.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ExtendedStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ExtendedStackLayout), null,
                BindingMode.OneWay,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ExtendedStackLayout), null,
                BindingMode.OneWay);

        public static readonly BindableProperty LocalNameProperty =
            BindableProperty.Create(nameof(LocalName), typeof(string), typeof(ExtendedStackLayout), null,
                BindingMode.OneWay);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate) GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public string LocalName
        {
            get { return (string) GetValue(LocalNameProperty); }
            set { SetValue(LocalNameProperty, value); }
        }

        /// <summary>
        /// The previous collection is unhooked before the new one is hooked, so a replaced
        /// collection no longer edits these children. Then every child is cleared and recreated,
        /// and a null new value leaves the layout empty.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var enumerable = newVal as IEnumerable;
            var stack = (ExtendedStackLayout) bindable;

            if (oldVal is INotifyCollectionChanged oldIncc) oldIncc.CollectionChanged -= stack.OnItemsSourceCollectionChanged;

            if (enumerable is INotifyCollectionChanged incc) incc.CollectionChanged += stack.OnItemsSourceCollectionChanged;

            stack.Children.Clear();

            if (enumerable != null)
                foreach (var item in enumerable)
                    stack.Children.Add(stack.CreateChildView(item));
        }

        /// <summary>
        /// On Reset the children are only cleared; nothing is re-read from the collection. A
        /// Replace or Move event carries both lists and so passes through both branches: one child
        /// is removed at OldStartingIndex, then the new items are inserted.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Children.Clear();
                return;
            }

            // note that in the remove case the NewItems collection will be null whereas the old one will be populated
            if (e.OldItems != null) Children.RemoveAt(e.OldStartingIndex);

            // and vice versa
            if (e.NewItems != null)
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    // Example: an Add of two items with NewStartingIndex 3 inserts their views at
                    // positions 3 and 4, which keeps the children in the collection's order.
                    var data = e.NewItems[i];
                    var view = CreateChildView(data);
                    Children.Insert(e.NewStartingIndex + i, view); // update the UI
                }
        }

        /// <summary>
        /// The item is stored as the binding-context value on the shared template, overwritten on
        /// every call, and applied to the content that CreateContent returns. ItemTemplate must be
        /// non-null and must produce a View, or this throws.
        /// </summary>
        private View CreateChildView(object item)
        {
            ItemTemplate.SetValue(BindingContextProperty, item);
            return (View) ItemTemplate.CreateContent();
        }
    }
}
