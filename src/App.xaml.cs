/*
 * Opens the settings page until the device is set up, otherwise the main page, inside a navigation
 * stack with the light theme.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

namespace FalconDigital;

public partial class App : Microsoft.Maui.Controls.Application
{
	public App()
	{
		InitializeComponent();
		UserAppTheme = AppTheme.Light;

		Page startPage = !KioskSettings.IsConfigured
			? new SettingsPage()
			: new MainPage();
		MainPage = new NavigationPage(startPage);
	}
}
