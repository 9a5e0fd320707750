/*
 * Code-behind for a contacts view that exposes its list and shows or hides a search-option arrow
 * as the search bar gains or loses focus.
 */
using WELVANOR.Helpers;
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsView : ContentView
    {
        #region Fields
        #endregion

        #region Constructors

        public ContactsView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public ListView ListView
        {
            // Returns the list control declared in the XAML markup, so code outside the view can
            // reach it.
            get { return listview; }
        }

        #endregion

        #region Methods

        private void SearchBar_Focused(object sender, FocusEventArgs fei)
        {
            searchOptionArrowIcon.IsVisible = false;
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs fei)
        {
            // The arrow returns only when the box is blank or whitespace, and then only if
            // Settings.IsSearchOptionVisible is true; entered text keeps it hidden.
            if (string.IsNullOrWhiteSpace(searchBar.Text))
                searchOptionArrowIcon.IsVisible = Settings.IsSearchOptionVisible;
            else
                searchOptionArrowIcon.IsVisible = false;
        }
        #endregion
    }
}
