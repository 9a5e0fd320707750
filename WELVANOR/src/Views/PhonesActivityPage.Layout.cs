/*
 * Builds the phone activity page in code: a search bar, a freeze checkbox with a reset button, and
 * a list whose header grid holds a checkbox and count label per status flag. Controls bind to
 * paths on the binding context, such as FilterText, the flags, counts, RefreshCommand and
 * FilteredCollection. The spinner and popup sheet share the root grid's only cell with the layout,
 * so they overlay it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using WELVANOR.Helpers;
using System.Linq;
using WELVANOR.ExtendedControls;
using WELVANOR.Templates;

namespace WELVANOR.Views
{
    public partial class PhonesActivityPage : BasePage
    {
        ListView listview;
        ActivityIndicator spinner;
        PopupSheetTemplate popupSheet;

        void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var checkboxStyle = new Style(typeof(Checkbox));
            checkboxStyle.Setters.Add(new Setter { Property = Checkbox.FontSizeProperty, Value = new Binding("Value", source: FindStaticResource("ScreenWRatio15")) });
            checkboxStyle.Setters.Add(new Setter { Property = Checkbox.ColorProperty, Value = FindStaticResource("PrimaryTextColor") });
            resources.Add("checkboxStyle", checkboxStyle);

            var numberLabelStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("LightLabel15Style") };
            numberLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            numberLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.EndAndExpand });
            resources.Add("numberLabelStyleChild", numberLabelStyle);

            Title = Translate("PhonesActivity");

            var toolbar = new BackToolbarTemplate
            {
                Margin = new Thickness(0),
                Text = Translate("PhonesActivity"),
                IsVisible = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
            };

            var searchBar = new SearchBar
            {
                Placeholder = Translate("Filter"),
                Style = (Style)FindStaticResource("SearchBarStyle")
            };
            searchBar.SetBinding(SearchBar.TextProperty, "FilterText");
            searchBar.TextChanged += SearchBar_TextChanged;

            var freezeCheckbox = new Checkbox
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = checkboxStyle
            };
            freezeCheckbox.SetBinding(Checkbox.IsCheckedProperty, "FreezeFlag");
            freezeCheckbox.SetValue(Checkbox.TextProperty, "Freeze");

            var resetButton = new LabelButton { HorizontalOptions = LayoutOptions.CenterAndExpand };
            resetButton.Clicked += ResetConnection_Clicked;
            resetButton.SetValue(ExtendedStackLayout.IsClickableProperty, true);
            resetButton.SetValue(LabelButton.TextProperty, "Reset connection");

            var freezeRow = new StackLayout
            {
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { freezeCheckbox, resetButton }
            };

            var separator = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Style = (Style)FindStaticResource("SeparatorStyle")
            };

            var header = new Grid
            {
                Padding = new Thickness(8, 0, 8, 0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            CompressedLayout.SetIsHeadless(header, true);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            for (var i = 0; i < 7; i++) header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            header.Children.Add(CreateCountCheckbox(0, 0, "AllFlag", TranslatedCaption("All"), "All", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(0, 2, "UnknownFlag", TranslatedCaption("Unknown"), "Unknown", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(1, 0, "OnlineFlag", TranslatedCaption("Online"), "Online", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(1, 2, "OfflineFlag", TranslatedCaption("Offline"), "Offline", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(2, 0, "DNDFlag", " DND:", "DND", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(2, 2, "PauseFlag", TranslatedCaption("Pause"), "Pause", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(3, 0, "RingingFlag", TranslatedCaption("Ringing"), "Ringing", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(3, 2, "SpeakingFlag", TranslatedCaption("Speaking"), "Speaking", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(4, 0, "QueueJoiningFlag", " Queue join:", "QueueJoining", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(4, 2, "QueueSpeakingFlag", " Queue speak:", "QueueSpeaking", checkboxStyle, numberLabelStyle));
            header.Children.Add(CreateCountCheckbox(5, 0, "UnknownSpeakingFlag", " Unknown speak:", "UnknownSpeaking", checkboxStyle, numberLabelStyle));

            var headerSeparator = new StackLayout
            {
                Margin = new Thickness(0, 4, 0, 4),
                Style = (Style)FindStaticResource("SeparatorStyle")
            };
            Grid.SetRow(headerSeparator, 6);
            Grid.SetColumnSpan(headerSeparator, 3);
            header.Children.Add(headerSeparator);

            listview = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                Header = header,
                ItemTemplate = new DataTemplate(CreatePhoneActivityCell)
            };
            listview.ItemSelected += Listview_ItemSelected;
            listview.ItemTapped += Listview_ItemTapped;
            listview.SetBinding(ListView.ItemsSourceProperty, "FilteredCollection");
            listview.SetDynamicResource(ListView.SeparatorColorProperty, "SeparatorColor");
            listview.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var pageLayout = new StackLayout
            {
                Children = { toolbar, searchBar, freezeRow, separator, listview }
            };

            spinner = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = false,
                Style = (Style)FindStaticResource("IndicatorStyle")
            };

            popupSheet = new PopupSheetTemplate();
            popupSheet.SetBinding(PopupSheetTemplate.ItemsProperty, "PopupItems");

            Content = new Grid
            {
                Children = { pageLayout, spinner, popupSheet }
            };
        }

        /// <summary>
        /// Each checkbox runs RefreshCommand, takes its checked state from flagPath, and carries a
        /// count label bound to countPath.
        /// </summary>
        Checkbox CreateCountCheckbox(int row, int column, string flagPath, object caption, string countPath, Style checkboxStyle, Style countLabelStyle)
        {
            var checkbox = new Checkbox { Style = checkboxStyle };
            Grid.SetRow(checkbox, row);
            Grid.SetColumn(checkbox, column);
            checkbox.SetBinding(ExtendedStackLayout.CommandProperty, "RefreshCommand");
            checkbox.SetBinding(Checkbox.IsCheckedProperty, flagPath);

            if (caption is BindingBase captionBinding) checkbox.SetBinding(Checkbox.TextProperty, captionBinding);
            else checkbox.SetValue(Checkbox.TextProperty, caption);

            var countLabel = new Label { Style = countLabelStyle };
            countLabel.SetBinding(Label.TextProperty, countPath);
            checkbox.Children.Add(countLabel);

            return checkbox;
        }

        static BindingBase TranslatedCaption(string key)
        {
            // Formats the translated text as " {0}:", matching the literal captions such as "
            // DND:".
            return new Binding(".", stringFormat: " {0}:", source: Translate(key));
        }

        static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
