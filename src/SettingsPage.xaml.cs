/*
 * Edits the kiosk connection settings: cloud mode needs only a display name, while local mode also
 * needs a server IP and port. It loads current values from KioskSettings and shows the local
 * fields only while local is selected. On save it validates the input and then replaces the app's
 * main page with a NavigationPage over MainPage.
 */
namespace FalconDigital;

public partial class SettingsPage : ContentPage
{
    public SettingsPage()
    {
        InitializeComponent();
        // Before the first configuration there is no back button, so setup cannot be skipped.
        NavigationPage.SetHasBackButton(this, KioskSettings.IsConfigured);
        LoadFromPreferences();
    }

    private void LoadFromPreferences()
    {
        // Any stored mode other than ModeLocal is shown as cloud.
        if (KioskSettings.Mode == KioskSettings.ModeLocal)
        {
            rbLocal.IsChecked = true;
        }
        else
        {
            rbCloud.IsChecked = true;
        }

        txtDisplayName.Text = KioskSettings.DisplayName;
        txtIp.Text = KioskSettings.ServerIp;
        txtPort.Text = KioskSettings.ServerPort;
        UpdateLocalVisibility();
    }

    private void OnModeChanged(object sender, CheckedChangedEventArgs e)
    {
        // Acts only when a button becomes checked, ignoring the unchecking event of the other one.
        if (e.Value)
        {
            UpdateLocalVisibility();
        }
    }

    private void UpdateLocalVisibility()
    {
        localPanel.IsVisible = rbLocal.IsChecked;
    }

    private async void OnSaveClicked(object sender, EventArgs e)
    {
        var displayName = (txtDisplayName.Text ?? "").Trim();
        if (string.IsNullOrEmpty(displayName))
        {
            await DisplayAlert("Ayarlar", "Görünen ad girin.", "Tamam");
            return;
        }

        if (rbCloud.IsChecked)
        {
            KioskSettings.SaveCloud(displayName);
        }
        else
        {
            var ip = (txtIp.Text ?? "").Trim();
            var port = (txtPort.Text ?? "").Trim();
            if (string.IsNullOrEmpty(ip))
            {
                await DisplayAlert("Ayarlar", "Sunucu IP girin.", "Tamam");
                return;
            }

            if (string.IsNullOrEmpty(port))
            {
                // An empty port defaults to 1150; a non-empty port is saved as typed.
                port = "1150";
            }

            KioskSettings.SaveLocal(ip, port, displayName);
        }

        // Replacing MainPage discards this navigation stack, so the settings page is not left
        // behind it.
        Application.Current!.MainPage = new NavigationPage(new MainPage());
    }

    private void OnHomeClicked(object sender, EventArgs e)
    {
        KioskPlatform.OpenHomePicker();
    }
}
