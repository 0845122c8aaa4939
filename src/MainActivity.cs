/*
 * Runs the app's MAUI activity as a full-screen kiosk screen. Its two intent filters let it open
 * as a launcher entry and serve as the device home screen. On create it applies the window flags,
 * prepares audio, starts the shared speech engine and asks once for a battery-optimization
 * exemption. On resume it reapplies the window flags and audio setup, so they hold each time the
 * activity returns to the foreground. Back presses are ignored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Net;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.Content;
using Java.Util;
using Microsoft.Maui;
using Microsoft.Maui.Storage;

namespace FalconDigital;

[Activity(
    Name = "com.jalnoren.falcondigital.MainActivity",
    Theme = "@style/AppTheme.NoActionBar",
    MainLauncher = false,
    LaunchMode = LaunchMode.SingleTask,
    Exported = true,
    ClearTaskOnLaunch = true,
    StateNotNeeded = true,
    ShowWhenLocked = true,
    TurnScreenOn = true,
    ExcludeFromRecents = false,
    ConfigurationChanges = ConfigChanges.ScreenSize
                         | ConfigChanges.Orientation
                         | ConfigChanges.UiMode
                         | ConfigChanges.ScreenLayout
                         | ConfigChanges.SmallestScreenSize
                         | ConfigChanges.Density)]
[IntentFilter(
    new[] { Intent.ActionMain },
    Categories = new[] { Intent.CategoryLauncher })]
[IntentFilter(
    new[] { Intent.ActionMain },
    Categories = new[] { Intent.CategoryHome, Intent.CategoryDefault })]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // The base call runs first, so the MAUI content and Window exist before the kiosk flags
        // are applied to them.
        base.OnCreate(savedInstanceState);
        ApplyKioskWindow();
        KioskPlatform.PrepareAudio();
        // The engine initializes asynchronously, so starting it here gives it time to become ready
        // before the first price is spoken; earlier text is only held as pending.
        NativeTts.EnsureStarted();
        TryIgnoreBatteryOptimizations();
    }

    protected override void OnResume()
    {
        base.OnResume();
        ApplyKioskWindow();
        KioskPlatform.PrepareAudio();
    }

    // The empty override with no base call drops the back press, so the user cannot back out of
    // the kiosk.
    public override void OnBackPressed()
    {
    }

    private void ApplyKioskWindow()
    {
        try
        {
            var window = Window;
            if (window == null) return;
            window.AddFlags(
                WindowManagerFlags.KeepScreenOn |
                WindowManagerFlags.ShowWhenLocked |
                WindowManagerFlags.TurnScreenOn |
                WindowManagerFlags.DismissKeyguard);

            var decorView = window.DecorView;
            if (decorView != null)
            {
                // Immersive sticky mode hides the status and navigation bars; an edge swipe shows
                // them briefly, and then they hide again. The cast is needed because the binding
                // types this property as StatusBarVisibility.
                decorView.SystemUiVisibility = (StatusBarVisibility)(
                    SystemUiFlags.LayoutStable |
                    SystemUiFlags.LayoutHideNavigation |
                    SystemUiFlags.LayoutFullscreen |
                    SystemUiFlags.HideNavigation |
                    SystemUiFlags.Fullscreen |
                    SystemUiFlags.ImmersiveSticky);
            }
        }
        catch
        {
        }
    }

    private void TryIgnoreBatteryOptimizations()
    {
        try
        {
            // The exemption request action and IsIgnoringBatteryOptimizations exist only from API
            // 23.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M) return;

            if (Preferences.Get("AskedBattery", false)) return;

            var pm = GetSystemService(PowerService) as PowerManager;
            if (pm is null || pm.IsIgnoringBatteryOptimizations(PackageName ?? "")) return;

            // The flag is stored before the settings screen opens, so the prompt never returns,
            // even if the user declines or StartActivity throws.
            Preferences.Set("AskedBattery", true);
            var intent = new Intent(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
            intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
            StartActivity(intent);
        }
        catch
        {
        }
    }
}
