/*
 * Foreground service started at boot that posts a short-lived notification, launches the main
 * activity and stops itself after five seconds. The notification gives the system a visible
 * foreground service while the activity launch is attempted, and tapping it also opens the main
 * activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;

namespace FalconDigital;

/// <summary>Direct Boot + foreground bildirim + uygulama başlatma (otomatik açılış).</summary>
[Service(
    Name = "com.jalnoren.falcondigital.BootLaunchService",
    Exported = false,
    DirectBootAware = true,
    ForegroundServiceType = Android.Content.PM.ForegroundService.TypeShortService)]
public class BootLaunchService : Android.App.Service
{
    private const string ChannelId = "falcon_digital_boot";
    private const int NotifId = 41010;

    public override IBinder? OnBind(Intent? intent) => null;

    public override StartCommandResult OnStartCommand(Intent? intent, Android.App.StartCommandFlags flags, int startId)
    {
        try
        {
            // Whichever EnsureChannel runs first, here or in BootReceiver, fixes the shared
            // channel's name and settings, because both return early once the channel exists.
            EnsureChannel();
            var launchIntent = new Intent(this, typeof(MainActivity));
            launchIntent.SetAction(Intent.ActionMain);
            launchIntent.AddCategory(Intent.CategoryLauncher);
            launchIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            var pending = PendingIntent.GetActivity(this, 41011, launchIntent,
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var icon = ApplicationInfo?.Icon ?? Android.Resource.Drawable.SymDefAppIcon;
            var notification = new NotificationCompat.Builder(this, ChannelId)
                .SetContentTitle("Falcon Digital")
                .SetContentText("Uygulama başlatılıyor…")
                .SetSmallIcon(icon)
                .SetContentIntent(pending)
                .SetOngoing(true)
                .SetPriority(NotificationCompat.PriorityHigh)
                .Build();
            // From Android 14 the type passed here must match the short-service type declared on
            // the class attribute.
            if (OperatingSystem.IsAndroidVersionAtLeast(34))
                StartForeground(NotifId, notification, Android.Content.PM.ForegroundService.TypeShortService);
            else
                StartForeground(NotifId, notification);
        }
        catch { }
        // Runs even if the notification step threw, so a launch is still attempted.
        BootReceiver.TryStartMain(this);
        // Five seconds later the notification is removed and the service ends; NotSticky keeps the
        // system from restarting it.
        new Handler(Looper.MainLooper!).PostDelayed(() =>
        {
            try { StopForeground(StopForegroundFlags.Remove); } catch { }
            try { StopSelf(); } catch { }
        }, 5000);
        return StartCommandResult.NotSticky;
    }

    private void EnsureChannel()
    {
        if (!OperatingSystem.IsAndroidVersionAtLeast(26)) return;
        if (GetSystemService(NotificationService) is not NotificationManager nm) return;
        if (nm.GetNotificationChannel(ChannelId) != null) return;
        var ch = new NotificationChannel(ChannelId, "Açılış", NotificationImportance.High)
        {
            Description = "Cihaz açılışında Falcon Digital"
        };
        nm.CreateNotificationChannel(ch);
    }
}
