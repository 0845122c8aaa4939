/*
 * Checks how the kiosk starts. Launch shows the settings page in a window that keeps the screen
 * on, shows over the lock screen and runs immersive full screen. It asks for the
 * battery-optimisation exemption only once per data folder. Five taps on the hidden button open
 * settings, and the home-screen button opens the home settings. A BOOT_COMPLETED broadcast starts
 * a wake lock, a foreground service, the activity and a timed retry, while any other broadcast
 * starts nothing.
 */
using Android;
using Android.Content;
using Android.Views;

namespace FalconDigital.Tests;

public class StartTests
{
    private const string BatteryScreen = "[system] opens android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS package:com.jalnoren.falcondigital";

    [Fact]
    public void Launch_shows_settings_in_a_kiosk_window_and_asks_for_the_battery_exemption_once()
    {
        var data = Kiosk.Boot();
        // Back on an unconfigured kiosk leaves the settings page in place.
        Kiosk.Run("launch", "back");
        Assert.IsType<SettingsPage>(Phone.CurrentPage);
        var window = Phone.Foreground!.Window!;
        Assert.Equal(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn
            | WindowManagerFlags.DismissKeyguard, window.Flags);
        Assert.Equal(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen
            | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.ImmersiveSticky,
            (SystemUiFlags)window.DecorView!.SystemUiVisibility);
        Assert.Contains(BatteryScreen, Phone.Events);

        // Rebooting on the same data folder shows the request was remembered there and is not sent
        // again.
        Kiosk.Boot(data);
        Phone.Run("launch");
        Assert.DoesNotContain(BatteryScreen, Phone.Events);
    }

    [Fact]
    public void Five_taps_on_the_hidden_corner_open_settings_and_four_do_not()
    {
        Kiosk.BootConfigured();
        // Four taps are not enough to leave MainPage.
        Kiosk.Run("launch", "tap btnHiddenSettings", "tap btnHiddenSettings", "tap btnHiddenSettings", "tap btnHiddenSettings");
        Assert.IsType<MainPage>(Phone.CurrentPage);

        Phone.Run("tap btnHiddenSettings");
        Assert.IsType<SettingsPage>(Phone.CurrentPage);
        // The back arrow shows that settings was pushed on top of MainPage.
        Assert.Contains("(back arrow)", Phone.Screen());
    }

    [Fact]
    public void The_home_screen_button_opens_the_home_settings()
    {
        Kiosk.Boot();
        Kiosk.Run("launch", "tap Ana ekran olarak ayarla");
        Assert.Equal("[system] opens android.settings.HOME_SETTINGS", Phone.Events[^1]);
    }

    [Fact]
    public void Boot_completed_starts_the_kiosk_its_service_and_a_retry()
    {
        Kiosk.Boot();
        Phone.Run("broadcast android.intent.action.BOOT_COMPLETED");
        // The order is fixed: receive, 15 s wake lock, service start request, then activity
        // creation.
        Assert.Equal(new[]
        {
            "[broadcast] BootReceiver receives android.intent.action.BOOT_COMPLETED",
            "[power] wake lock FalconDigital:Boot held for 15000 ms",
            "[service] BootLaunchService start requested",
            "[activity] MainActivity created"
        }, Phone.Events.Take(4));
        Assert.Equal("[alarm] in 2500 ms: BootLaunchRetryReceiver", Phone.Events[^1]);

        // At 2499 ms the alarm has not fired, but the service is already in the foreground and the
        // activity has resumed.
        Phone.Wait(2499);
        Assert.Contains(Phone.Events, e => e.StartsWith("[service] BootLaunchService in the foreground, notification #41010 \"Falcon Digital: Uygulama başlatılıyor…\""));
        Assert.Equal("[activity] MainActivity resumed", Phone.Events[^1]);
        // At 2500 ms the retry receiver fires and resumes the activity again.
        Phone.Wait(1);
        Assert.Equal(new[] { "[broadcast] BootLaunchRetryReceiver receives its intent", "[activity] MainActivity resumed" }, Phone.Events[^2..]);
        // By 5000 ms the service has left the foreground and stopped.
        Phone.Wait(2500);
        Assert.Equal(new[] { "[service] BootLaunchService left the foreground", "[service] BootLaunchService stopped" }, Phone.Events[^2..]);
    }

    [Fact]
    public void Another_broadcast_starts_nothing()
    {
        Kiosk.Boot();
        new BootReceiver().OnReceive(Android.App.Application.Context, new Intent("android.intent.action.SCREEN_ON"));
        // Even after ten seconds, a SCREEN_ON intent has logged no event.
        Phone.Wait(10000);
        Assert.Empty(Phone.Events);
    }
}
