/*
 * Code-behind for a compiled XAML page whose click handler passes the page's view model to the
 * WebSocket connection reset command.
 */
using System;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EndpointPage : BasePage
	{
		public EndpointPage()
		{
			InitializeComponent();
		}		

		private void lblRefreshConnection_Clicked(object sender, EventArgs e)
		{
			// If the binding context is not an EndpointViewModel, this cast gives null, and the
			// command receives null.
			var viewModel = BindingContext as EndpointViewModel;
			RA.Commands.ResetWebSocketConnectionCommand.Execute(viewModel);
		}
	}
}
