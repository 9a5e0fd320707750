using Xamarin.Forms;

namespace WELVANOR.EffectProviders
{
    /// <summary>
    /// The colour of an entry's border, for the platform's entry renderer to draw.
    /// </summary>
    public static class EntryBorder
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(EntryBorder), Color.Default);

        public static Color GetBorderColor(BindableObject view) => (Color)view.GetValue(BorderColorProperty);

        public static void SetBorderColor(BindableObject view, Color value) => view.SetValue(BorderColorProperty, value);
    }
}
