/*
 * Builds the visual row used for each phone activity entry. The row is a vertical stack: a bold
 * detail line that can be hidden, a state template and title for the main phone, a summary line,
 * and a second state template and name for the other phone, shown only when the row allows it. All
 * text and visibility come from bindings on the cell's binding context, so the cell holds no data
 * and can be reused for any item. Styles and colors are looked up by key through
 * FindStaticResource, which checks the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.ViewModels;
using WELVANOR;
using WELVANOR.ExtendedControls;
using WELVANOR.Templates;

namespace WELVANOR.Views
{
    public partial class PhonesActivityPage : BasePage
    {
        /// <summary>
        /// Creates a new cell with a fresh control tree on every call, so no control instance is
        /// shared between cells.
        /// </summary>
        private ViewCell CreatePhoneActivityCell()
        {
            var cell = new ViewCell();

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 0, 5),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // A headless layout gets no native renderer of its own, which lightens the visual
            // tree, but it cannot show its own background or take gestures.
            CompressedLayout.SetIsHeadless(rootLayout, true);

            var detailLabel = new ExtendedLabel();
            detailLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            detailLabel.FontAttributes = FontAttributes.Bold;
            detailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDetailVisible"));
            detailLabel.Style = (Style)FindStaticResource("Label10Style");
            detailLabel.SetBinding(Label.TextProperty, new Binding("Detail"));
            // TextColor is a local value, so it overrides any text color that Label10Style sets.
            detailLabel.TextColor = (Color)FindStaticResource("DarkColor");
            detailLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            rootLayout.Children.Add(detailLabel);

            var phoneLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var phoneState = new MivonixemStateTemplate();
            // The state template binds against the row's Mivonixem rather than the row itself, so
            // its own bindings resolve relative to that object.
            phoneState.SetBinding(BindableObject.BindingContextProperty, new Binding("Mivonixem"));
            phoneState.VerticalOptions = LayoutOptions.FillAndExpand;
            phoneState.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            phoneLayout.Children.Add(phoneState);

            var phoneTitleLabel = new ExtendedLabel();
            phoneTitleLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            phoneTitleLabel.Style = (Style)FindStaticResource("Label13Style");
            phoneTitleLabel.SetBinding(Label.TextProperty, new Binding("MivonixemTitle"));
            phoneTitleLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            phoneLayout.Children.Add(phoneTitleLabel);

            rootLayout.Children.Add(phoneLayout);

            var summaryLabel = new ExtendedLabel();
            summaryLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            summaryLabel.Style = (Style)FindStaticResource("Label13Style");
            summaryLabel.SetBinding(Label.TextProperty, new Binding("Summary"));
            summaryLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            rootLayout.Children.Add(summaryLabel);

            var otherPhoneLayout = new StackLayout();
            // Hiding this stack hides both its state template and its name label in one step.
            otherPhoneLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOtherPhoneVisible"));
            otherPhoneLayout.Orientation = StackOrientation.Horizontal;

            var otherPhoneState = new MivonixemStateTemplate();
            // Same template as the first phone, here fed OtherMivonixem; the whole row is hidden
            // through IsOtherPhoneVisible when it does not apply.
            otherPhoneState.SetBinding(BindableObject.BindingContextProperty, new Binding("OtherMivonixem"));
            otherPhoneState.VerticalOptions = LayoutOptions.FillAndExpand;
            otherPhoneState.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            otherPhoneLayout.Children.Add(otherPhoneState);

            var otherPhoneNameLabel = new ExtendedLabel();
            otherPhoneNameLabel.SetValue(ExtendedLabel.ExtendedFontFamilyProperty, ExtendedFontFamily.Fontello);
            otherPhoneNameLabel.Style = (Style)FindStaticResource("Label13Style");
            // Dotted path reads Name from OtherMivonixem; a null OtherMivonixem leaves the label
            // without text rather than failing.
            otherPhoneNameLabel.SetBinding(Label.TextProperty, new Binding("OtherMivonixem.Name"));
            otherPhoneNameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
            otherPhoneLayout.Children.Add(otherPhoneNameLabel);

            rootLayout.Children.Add(otherPhoneLayout);

            // The cell only shows the layout once it is assigned as its View.
            cell.View = rootLayout;
            return cell;
        }

        private object FindStaticResource(string key)
        {
            // Resources can be null on a page that declares none, so it is checked before the
            // lookup, and a page-level key overrides an application key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Unlike TryGetValue, the indexer throws when the key is missing, so a misspelled
            // style or color key fails here while the cell is being built.
            return Application.Current.Resources[key];
        }
    }
}
