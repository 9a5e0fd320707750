/*
 * Builds the shell's flyout header in code: an employee header bound to the logged-in contact from
 * the "Locator" resource, coloured through dynamic resource keys and sized from screen-ratio
 * resources. A transfer-call button sits under it, shown only while a transfer call runs, and
 * opens its page through a shared command. Resources are looked up first in the shell's own
 * dictionary, then in the application's.
 */
using WELVANOR.Services.Navigation;
using WELVANOR.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Contacts;
using Plugin.Contacts.Abstractions;
using WELVANOR.Views;
using WELVANOR.ViewModels;
using WELVANOR.Templates;

namespace WELVANOR
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppShell : Shell
	{
		/// <summary>
		/// Returns a zero-spacing vertical stack with the employee header on top and the
		/// transfer-call row below it.
		/// </summary>
		private View LoadFlyoutHeaderTemplate()
		{
			var employeeHeader = new EmployeeHeaderTemplate
			{
				StyleId = "empHeader",
				Padding = new OnIdiom<Thickness>
				{
					Phone = new Thickness(10, 20, 4, 20),
					Tablet = new Thickness(30, 20, 4, 20),
					Desktop = new Thickness(10, 20, 4, 20)
				}
			};
			// Dynamic resources are re-read when the dictionary entry changes, so theme switches
			// recolour the header without rebuilding it.
			employeeHeader.SetDynamicResource(VisualElement.BackgroundColorProperty, "DrawerHeaderColor");
			// The header's data context becomes the logged-in contact, so its inner bindings
			// resolve against that contact.
			employeeHeader.SetBinding(BindableObject.BindingContextProperty, new Binding("LoggedInContact", source: FindStaticResource("Locator")));
			employeeHeader.SetDynamicResource(EmployeeHeaderTemplate.EmployeeStateColorProperty, "DrawerEmployeeStateColor");
			employeeHeader.SetBinding(EmployeeHeaderTemplate.ImageSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio78")));
			employeeHeader.SetValue(EmployeeHeaderTemplate.IsClickableProperty, true);
			// On tablets the photo is hidden; phones and desktop show it.
			employeeHeader.IsImageVisible = new OnIdiom<bool> { Phone = true, Tablet = false, Desktop = true };
			employeeHeader.SetDynamicResource(EmployeeHeaderTemplate.JobTitleColorProperty, "DrawerEmployeeJobTitleColor");
			employeeHeader.SetDynamicResource(EmployeeHeaderTemplate.NameColorProperty, "DrawerEmployeeNameColor");
			employeeHeader.SetBinding(EmployeeHeaderTemplate.NameFontSizeProperty, new Binding("Value", source: FindStaticResource("ScreenWRatio15")));
			employeeHeader.SetDynamicResource(EmployeeHeaderTemplate.CustomDescriptionStateColorProperty, "DrawerCustomDescriptionStateColor");
			employeeHeader.SetValue(EmployeeHeaderTemplate.IsShellHeaderProperty, true);

			var transferCallLayout = new StackLayout();
			// Visibility is bound on the wrapper, so the button disappears with it whenever the
			// flag is false.
			transferCallLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TransfercallHandler.TransfercallRunningFlag", source: FindStaticResource("Locator")));

			var transferCallButton = new Button
			{
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "TransferCallIsActive" }).ProvideValue(null),
				TextColor = Color.White,
				BackgroundColor = Color.FromRgb(250, 82, 30)
			};
			transferCallButton.SetBinding(Button.CommandProperty, new Binding("ShowTransfercallPageCommand", source: FindStaticResource("PopularCommands")));
			transferCallLayout.Children.Add(transferCallButton);

			var headerLayout = new StackLayout { Spacing = 0 };
			headerLayout.Children.Add(employeeHeader);
			headerLayout.Children.Add(transferCallLayout);
			return headerLayout;
		}

		private object FindStaticResource(string key)
		{
			// Keys defined on the shell win over application-level entries with the same name.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
