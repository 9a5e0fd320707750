/*
 * Xamarin.Forms menu-and-content page whose two child pages are exposed as properties; when the
 * menu opens, its list selection is cleared.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage : Xamarin.Forms.MasterDetailPage
    {
        public MainTabbedPage HomePage { get { return homePage; } }
        public MasterDetailPageMaster MasterPage { get { return masterPage; } }
        public MasterDetailPage()
        {
            // Must run first: the fields behind HomePage and MasterPage are only set here.
            InitializeComponent();
        }

        void MasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {
            if (IsPresented == true)
            {
                // Clearing the selection lets the same item be tapped again, since a ListView
                // reports only a change of selection.
                MasterPage.ListView.SelectedItem = null;
            }
        }
    }
}
