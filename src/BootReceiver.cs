/*
 * Starts the app after the device boots or the package is replaced, trying several routes because
 * a launch from the background may be refused. OnReceive starts the boot service, launches the
 * main activity directly and sets an alarm that tries again 2.5 seconds later through
 * BootLaunchRetryReceiver. If that throws, it falls back to a full-screen notification.
 * TryStartMain and ShowFullScreenLaunchNotification are shared with the service and the retry
 * receiver.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;

namespace FalconDigital;

/// <summary>Cihaz açılışında uygulamayı başlatır (Direct Boot uyumlu).</summary>
[BroadcastReceiver(
    Name = "com.jalnoren.falcondigital.BootReceiver",
    Enabled = true,
    Exported = true,
    DirectBootAware = true)]
[IntentFilter(
    new[]
    {
        "android.intent.action.BOOT_COMPLETED",
        "android.intent.action.LOCKED_BOOT_COMPLETED",
        "android.intent.action.MY_PACKAGE_REPLACED",
        "android.intent.action.QUICKBOOT_POWERON",
        "com.htc.intent.action.QUICKBOOT_POWERON"
    },
    Categories = new[] { "android.intent.category.DEFAULT" },
    Priority = 999)]
public class BootReceiver : BroadcastReceiver
{
    private const string ChannelId = "falcon_digital_boot";
    private const int NotifId = 41001;

    public override void OnReceive(Context? context, Intent? intent)
    {
        if (context is null) return;
        var action = intent?.Action;
        if (action is null) return;
        // The receiver is exported, so the action is checked again here, and a broadcast with any
        // action outside the five in the filter is ignored.
        if (action != "android.intent.action.BOOT_COMPLETED"
            && action != "android.intent.action.LOCKED_BOOT_COMPLETED"
            && action != "android.intent.action.MY_PACKAGE_REPLACED"
            && action != "android.intent.action.QUICKBOOT_POWERON"
            && action != "com.htc.intent.action.QUICKBOOT_POWERON")
            return;

        var appContext = context.ApplicationContext ?? context;
        try
        {
            var pm = appContext.GetSystemService(Context.PowerService) as PowerManager;
            using var wl = pm?.NewWakeLock(WakeLockFlags.Partial, "FalconDigital:Boot");
            // With a 15000 ms timeout the system releases the wake lock on its own after 15
            // seconds.
            wl?.Acquire(15000);
            StartBootService(appContext);
            TryStartMain(appContext);
            var retryIntent = PendingIntent.GetBroadcast(appContext, 41002,
                new Intent(appContext, typeof(BootLaunchRetryReceiver)),
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var alarm = appContext.GetSystemService(Context.AlarmService) as AlarmManager;
            // Wall-clock time plus 2500 ms. RtcWakeup fires even while the device sleeps, and
            // request code 41002 with UpdateCurrent replaces any earlier pending retry.
            var triggerAt = Java.Lang.JavaSystem.CurrentTimeMillis() + 2500;
            alarm?.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, triggerAt, retryIntent);
        }
        catch
        {
            // If anything above threw, one direct launch and the notification are tried without
            // the service or alarm.
            TryStartMain(appContext);
            ShowFullScreenLaunchNotification(appContext);
        }
    }

    internal static void StartBootService(Context context)
    {
        try
        {
            var serviceIntent = new Intent(context, typeof(BootLaunchService));
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
                context.StartForegroundService(serviceIntent);
            else
                context.StartService(serviceIntent);
        }
        catch { }
    }

    // Flags bring an existing instance to the front instead of stacking a new one. If the start
    // throws, the full-screen notification is posted instead.
    internal static void TryStartMain(Context context)
    {
        try
        {
            var intent = new Intent(context, typeof(MainActivity));
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop | ActivityFlags.ClearTop | ActivityFlags.ResetTaskIfNeeded);
            context.StartActivity(intent);
        }
        catch
        {
            ShowFullScreenLaunchNotification(context);
        }

        // From Android 10 the notification is posted even after a start that did not throw,
        // because a start from the background can be blocked silently.
        if (OperatingSystem.IsAndroidVersionAtLeast(29))
            ShowFullScreenLaunchNotification(context);
    }

    internal static void ShowFullScreenLaunchNotification(Context context)
    {
        try
        {
            EnsureChannel(context);
            var intent = new Intent(context, typeof(MainActivity));
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            // Separate request codes 41003 and 41004 keep the full-screen and tap intents as
            // distinct PendingIntents. Android 12 and later require a mutability flag.
            var fullScreenPending = PendingIntent.GetActivity(
                context, 41003, intent,
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var contentPending = PendingIntent.GetActivity(
                context, 41004, intent,
                PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var icon = context.ApplicationInfo?.Icon ?? Android.Resource.Drawable.SymDefAppIcon;
            var notification = new NotificationCompat.Builder(context, ChannelId)
                .SetSmallIcon(icon)
                .SetContentTitle("Falcon Digital")
                .SetContentText("Uygulama baslatiliyor…")
                .SetPriority(NotificationCompat.PriorityMax)
                .SetCategory(NotificationCompat.CategoryAlarm)
                .SetAutoCancel(true)
                .SetContentIntent(contentPending)
                .SetFullScreenIntent(fullScreenPending, true)
                .Build();
            NotificationManagerCompat.From(context).Notify(NotifId, notification);
        }
        catch { }
    }

    private static void EnsureChannel(Context context)
    {
        if (!OperatingSystem.IsAndroidVersionAtLeast(26)) return;
        if (context.GetSystemService(Context.NotificationService) is not NotificationManager nm) return;
        if (nm.GetNotificationChannel(ChannelId) != null) return;
        var ch = new NotificationChannel(ChannelId, "Acilis", NotificationImportance.High)
        {
            Description = "Cihaz acilisinda Falcon Digital baslatma"
        };
        // Lets this channel's notifications through Do Not Disturb, which the service's channel
        // setup does not do.
        ch.SetBypassDnd(true);
        nm.CreateNotificationChannel(ch);
    }
}

[BroadcastReceiver(Name = "com.jalnoren.falcondigital.BootLaunchRetryReceiver", Enabled = true, Exported = false)]
public class BootLaunchRetryReceiver : BroadcastReceiver
{
    /// <summary>
    /// Alarm target scheduled in OnReceive. It makes one more launch attempt, which also posts the
    /// notification on Android 10 and later.
    /// </summary>
    public override void OnReceive(Context? context, Intent? intent)
    {
        if (context is null) return;
        BootReceiver.TryStartMain(context.ApplicationContext ?? context);
    }
}
