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

        void RefreshVisibility()
        {
            var items = ParentPage?.ToolbarItems;
            if (items == null)
                return;
            if (IsVisible && !items.Contains(this))
                items.Add(this);
            else if (!IsVisible && items.Contains(this))
                items.Remove(this);
        }
    }
}
