/*
 * Shows the price page in a WebView and reloads it whenever the page appears. After each
 * navigation it injects the speech script, and five quick taps on a hidden control open settings.
 * Without a usable setup it replaces the app's root with the settings page.
 */
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.Controls;

namespace FalconDigital;

public partial class MainPage : ContentPage
{
	private int _cornerTaps;
	private DateTime _lastCornerTap = DateTime.MinValue;

	public MainPage()
	{
		InitializeComponent();
		NavigationPage.SetHasNavigationBar(this, false);
		NavigationPage.SetHasBackButton(this, false);
		webView1.HandlerChanged += OnWebViewHandlerChanged;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		if (!KioskSettings.IsConfigured)
		{
			Application.Current!.MainPage = new NavigationPage(new SettingsPage());
			return;
		}
		KioskPlatform.PrepareAudio();
		// Runs on every appearance, including the return from the settings page, so saved changes
		// load with a fresh timestamp.
		yenile();
	}

	private void OnWebViewHandlerChanged(object? sender, EventArgs e)
	{
		// Android WebView (MAUI): TTS köprüsü + ses + çerez.
		if (webView1.Handler?.PlatformView is global::Android.Webkit.WebView nativeWebView)
			AndroidWebViewSetup.Apply(nativeWebView);
	}

	public void yenile()
	{
		try
		{
			var url = KioskSettings.BuildFiyatGorUrl();
			if (string.IsNullOrEmpty(url))
			{
				Application.Current!.MainPage = new NavigationPage(new SettingsPage());
				return;
			}
			webView1.Source = url;
		}
		catch { }
	}

	private async void OnWebViewNavigated(object? sender, WebNavigatedEventArgs e)
	{
		try
		{
			var script = AndroidWebViewSetup.BuildInjectScript(KioskSettings.DisplayName);
			await webView1.EvaluateJavaScriptAsync(script);
		}
		catch { }
	}

	private async void OnHiddenSettingsClicked(object? sender, EventArgs e)
    {
        var now = DateTime.UtcNow;
        // A gap of more than two seconds restarts the count. Five taps, each within two seconds of
        // the last, push the settings page.
        if ((now - _lastCornerTap).TotalSeconds > 2) _cornerTaps = 0;
        _lastCornerTap = now;
        _cornerTaps++;
        if (_cornerTaps >= 5)
        {
            _cornerTaps = 0;
            await Navigation.PushAsync(new SettingsPage());
        }
    }
}
