using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// A toolbar item that takes itself off its page's toolbar while IsVisible is false.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true, propertyChanged: (b, o, n) => ((HideableToolbarItem)b).RefreshVisibility());

        public static readonly BindableProperty ParentPageProperty =
            BindableProperty.Create(nameof(ParentPage), typeof(Page), typeof(HideableToolbarItem), null, propertyChanged: (b, o, n) => ((HideableToolbarItem)b).RefreshVisibility());

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public Page ParentPage
        {
            get => (Page)GetValue(ParentPageProperty);
            set => SetValue(ParentPageProperty, value);
        }

        // A page's XAML adds the item to its toolbar after setting these properties, so the check
        // waits until then (otherwise a page built with IsVisible already true lists it twice).
        void RefreshVisibility() => Device.BeginInvokeOnMainThread(() =>
        {
            var items = ParentPage?.ToolbarItems;
            if (items == null)
                return;
            if (IsVisible && !items.Contains(this))
                items.Add(this);
            else if (!IsVisible && items.Contains(this))
                items.Remove(this);
        });
    }
}
