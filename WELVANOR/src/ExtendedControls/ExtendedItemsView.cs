/*
 * Declares a stack layout that turns the items from ItemsSource into child views. BindToView
 * instantiates ItemTemplate for one item, unwraps a ViewCell to its View, and sets the item as
 * that view's BindingContext. Changes to ItemsSource are routed to ItemsSourcePropertyChanged. The
 * non-generic ExtendedItemsView fixes the type argument to object.
 */
using System;
using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    public class ExtendedItemsView : ExtendedItemsView<object>
    {
    }

    public partial class ExtendedItemsView<T> : StackLayout
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(
                nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(ExtendedItemsView<T>));

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(System.Collections.IEnumerable),
                typeof(ExtendedItemsView<T>),
                propertyChanged: ItemsSourcePropertyChanged);

        public delegate void ItemsViewItemAddedEventHandler(object sender, ItemsViewItemAddedEventArgs args);

        public event ItemsViewItemAddedEventHandler ItemCreated;

        public ExtendedItemsView()
        {
            this.Spacing = 0;
            this.SeparatorVisibility = SeparatorVisibility.Default;
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Without a template, each item becomes a Label showing item?.ToString(), which is blank
        /// for a null item. Template content that is neither a ViewCell nor a View makes the cast
        /// throw InvalidCastException.
        /// </summary>
        private View BindToView(object item)
        {
            var content = this.ItemTemplate?.CreateContent();

            View ret;
            if (content == null)
                ret = new Label { Text = item?.ToString() };
            else if (content is ViewCell)
                ret = ((ViewCell)content).View;
            else
                ret = (View)content;

            // Setting the item as BindingContext lets bindings inside the template resolve against
            // that item.
            ret.BindingContext = item;
            return ret;
        }
        
        /// <summary>
        /// A plain auto-property with no change notification; the constructor starts it at Default.
        /// </summary>
        public SeparatorVisibility SeparatorVisibility
        {
            set;get;
        }
    }
    public class ItemsViewItemAddedEventArgs : EventArgs
    {
        public ItemsViewItemAddedEventArgs(View view, object model)
        {
            View = view;
            Model = model;
        }

        public View View { get; set; }

        public object Model { get; set; }
    }
}
