using Xamarin.Forms;

namespace WELVANOR.EffectProviders
{
    /// <summary>
    /// The colour of an entry's base line, for the platform's entry renderer to draw.
    /// </summary>
    public static class EntryBaseLine
    {
        public static readonly BindableProperty LineColorProperty = BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(EntryBaseLine), Color.Default);

        public static Color GetLineColor(BindableObject view) => (Color)view.GetValue(LineColorProperty);

        public static void SetLineColor(BindableObject view, Color value) => view.SetValue(LineColorProperty, value);
    }
}
