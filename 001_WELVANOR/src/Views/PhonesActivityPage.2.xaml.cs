using System;
using System.Collections.Generic;
using Xamarin.Forms;

using WELVANOR.Helpers;
using WELVANOR.Core.Models.View;
using System.Linq;
using WELVANOR.Core.Models;
using WELVANOR.Extensions;
using WELVANOR.ExtendedControls;
using WELVANOR.Templates;

namespace WELVANOR.Views
{
    public partial class PhonesActivityPage : BasePage
    {
        ListView listview;
        ActivityIndicator spinner;
        PopupSheetTemplate popupSheet;

        public PhonesActivityPage()
        {
            InitializeComponent();
        }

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
                ItemTemplate = new DataTemplate(LoadItemTemplate)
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
        /// Builds one status cell: a tickable caption bound to flagPath, with a right-aligned count
        /// label bound to countPath. Ticking it runs RefreshCommand.
        /// </summary>
        Checkbox CreateCountCheckbox(int row, int column, string flagPath, object caption, string countPath, Style checkboxStyle, Style countLabelStyle)
        {
            var checkbox = new Checkbox { Style = checkboxStyle };
            Grid.SetRow(checkbox, row);
            Grid.SetColumn(checkbox, column);
            checkbox.SetBinding(ExtendedStackLayout.CommandProperty, "RefreshCommand");
            checkbox.SetBinding(Checkbox.IsCheckedProperty, flagPath);

            // A caption can be a translated binding or fixed text. The untranslated captions such
            // as " DND:" are passed as plain strings.
            if (caption is BindingBase captionBinding) checkbox.SetBinding(Checkbox.TextProperty, captionBinding);
            else checkbox.SetValue(Checkbox.TextProperty, caption);

            var countLabel = new Label { Style = countLabelStyle };
            countLabel.SetBinding(Label.TextProperty, countPath);
            checkbox.Children.Add(countLabel);

            return checkbox;
        }

        static BindingBase TranslatedCaption(string key)
        {
            // The translated word is the binding source and gets a leading space and trailing
            // colon. "Online" becomes " Online:".
            return new Binding(".", stringFormat: " {0}:", source: Translate(key));
        }

        static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        object FindStaticResource(string key)
        {
            // The page's own dictionary is searched first, so a page-level key hides an
            // application-level key of the same name. A key found in neither gives null.
            if (Resources != null && Resources.TryGetValue(key, out var value)) return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) return value;
            return null;
        }

        async void TapRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Every selection flag is cleared before the list is emptied, so no stale highlight
            // remains on items that come back after the reload.
            for (var i = 0; i < (ViewModel as IPhonesActivityModel).Items.Count; i++) (ViewModel as IPhonesActivityModel).Items[i].IsSelected = false;

            (ViewModel as IPhonesActivityModel).Items.Clear();
            // The spinner is shown for the whole await and hidden again after it. An exception
            // from the load skips the hide, because nothing here catches it.
            spinner.IsRunning = true;
            spinner.IsVisible = true;

            await (ViewModel as IPhonesActivityModel).LoadPhonesActivityView();

            spinner.IsRunning = false;
            spinner.IsVisible = false;
        }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            for (var i = 0; i < (ViewModel as IPhonesActivityModel).Items.Count; i++) (ViewModel as IPhonesActivityModel).Items[i].IsSelected = false;

            // Trim means leading or trailing spaces alone never start a new filter.
            var text = (sender as SearchBar).Text.Trim();
            // The trimmed text is compared with FilterText, which the search bar is two-way bound
            // to. When the binding has already pushed the same value, the filter call and the
            // spinner are skipped.
            if (text == (ViewModel as IPhonesActivityModel).FilterText) return;

            spinner.IsRunning = true;
            spinner.IsVisible = true;

            await (ViewModel as IPhonesActivityModel).FilterPhonesActivitys(text);

            spinner.IsRunning = false;
            spinner.IsVisible = false;
        }

        public void Listview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            for (var i = 0; i < (ViewModel as IPhonesActivityModel).Items.Count; i++) (ViewModel as IPhonesActivityModel).Items[i].IsSelected = false;

            var phonesactivity = e.SelectedItem as PhonesActivity;
            if (phonesactivity == null || (ViewModel as IPhonesActivityModel).Items.Count == 0) return;

            if (phonesactivity != null)
            {
                // The "all" entry keeps its own selection flag. Every other entry is looked up by
                // PhonesActivityID in Items, so the flag is set on the model's instance and not
                // only on the row object.
                if (phonesactivity.Name == LanguageStrings.TEXT_ALL_ASTERISK) phonesactivity.IsSelected = true;
                else
                {
                    var phonesactivityitem = (ViewModel as IPhonesActivityModel).Items.Where(i => i.PhonesActivityID == phonesactivity.PhonesActivityID).FirstOrDefault();
                    if (phonesactivityitem != null) phonesactivityitem.IsSelected = true;

                    (sender as ListView).SelectedItem = null;
                }
            }
        }

        public void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
			for (var i = 0; i < (ViewModel as IPhonesActivityModel).Items.Count; i++) (ViewModel as IPhonesActivityModel).Items[i].IsSelected = false;

            var phonesactivity = e.Item as PhonesActivity;
            if (phonesactivity == null || (ViewModel as IPhonesActivityModel).Items.Count == 0) return;

            if (phonesactivity != null)
            {
                if(phonesactivity.Name == LanguageStrings.TEXT_ALL_ASTERISK) phonesactivity.IsSelected = true;
                else
                {
                    var phonesactivityitem = (ViewModel as IPhonesActivityModel).Items.Where(i => i.PhonesActivityID == phonesactivity.PhonesActivityID).FirstOrDefault();
                    if (phonesactivityitem != null) phonesactivityitem.IsSelected = true;
                }
            }
        }

        async void ResetConnection_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;

            spinner.IsRunning = true;
            spinner.IsVisible = true;

            await (ViewModel as IPhonesActivityModel).ResetConnectionCode();

            spinner.IsRunning = false;
            spinner.IsVisible = false;

            (sender as Button).IsEnabled = true;
        }
    }
}
