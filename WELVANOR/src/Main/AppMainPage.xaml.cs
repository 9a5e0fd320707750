/*
 * Hosts the tabbed home page and the side drawer page and exposes both, and clears the drawer
 * list's selection whenever the drawer opens.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.Services;
using WELVANOR.Views;

namespace WELVANOR.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppMainPage : MasterDetailPage
    {
        public AppMainPage()
        {
            InitializeComponent();
        }

        public MainTabbedPage HomePage => maintabbedPage;

        public SideDrawerPage SideDrawerPage => sidedrawerPage;

        private void MasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {
            if (IsPresented)
            {
                // Clearing the selection lets the same item be picked again.
                sidedrawerPage.ListView.SelectedItem = null;
            }
        }
    }
}
