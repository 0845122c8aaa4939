// Stand-in for the Android platform: Android.App, Android.Content.PM and Android.Runtime, the members
// the app calls. What a user or the system would notice goes into the phone's event log (Phone.cs).
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Name, Theme;
        public bool MainLauncher, Exported, ClearTaskOnLaunch, StateNotNeeded, ShowWhenLocked, TurnScreenOn, ExcludeFromRecents;
        public LaunchMode LaunchMode;
        public ConfigChanges ConfigurationChanges;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string? Name;
        public bool Exported, DirectBootAware;
        public ForegroundService ForegroundServiceType;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string? Name;
        public bool Enabled, Exported, DirectBootAware;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions => actions;
        public string[] Categories = [];
        public int Priority;
    }

    public class Application : Context
    {
        public Application() => Context = this;

        public static Context Context { get; private set; } = null!;
    }

    public class Activity : Context
    {
        public Views.Window? Window { get; } = new();

        protected virtual void OnCreate(Bundle? savedInstanceState) { }

        protected virtual void OnResume() { }

        public virtual void OnBackPressed() { }

        /// <summary>
        /// Runs OnCreate with no saved state and then OnResume, while Android also calls OnStart
        /// between the two.
        /// </summary>
        internal void Create()
        {
            OnCreate(null);
            OnResume();
        }

        internal void Resume() => OnResume();
    }

    public abstract class Service : Context
    {
        public abstract IBinder? OnBind(Intent? intent);

        public abstract StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId);

        /// <summary>
        /// This only writes to the event log, while Android also shows the notification for as long
        /// as the service stays in the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification) =>
            Phone.Log("service", $"{GetType().Name} in the foreground, notification #{id} {notification}");

        /// <summary>
        /// The type is ignored here, while Android 14 checks it against the service's declared
        /// foreground service type and throws when it is not declared.
        /// </summary>
        public void StartForeground(int id, Notification notification, ForegroundService type) => StartForeground(id, notification);

        public void StopForeground(StopForegroundFlags flags) => Phone.Log("service", $"{GetType().Name} left the foreground");

        public void StopSelf() => Phone.StopService(this);
    }

    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1 }

    public enum StopForegroundFlags { Remove = 1 }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000, UpdateCurrent = 0x8000000 }

    /// <summary>An intent sent later: to start an activity, or as a broadcast.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;
        private readonly bool _broadcast;

        private PendingIntent(Context context, Intent intent, bool broadcast) =>
            (_context, _intent, _broadcast) = (context, intent, broadcast);

        /// <summary>
        /// The request code and flags are ignored, and each call gives a new object, while Android
        /// returns the existing PendingIntent when an equal intent and request code were used
        /// before.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new(context, intent, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new(context, intent, true);

        internal void Send()
        {
            if (_broadcast) Phone.Broadcast(_intent);
            else _context.StartActivity(_intent);
        }

        public override string ToString() => _intent.ToString();
    }

    public sealed class Notification(string text) : Java.Lang.Object
    {
        public override string ToString() => text;
    }

    public enum NotificationImportance { Default = 3, High = 4 }

    public sealed class NotificationChannel(string id, string name, NotificationImportance importance) : Java.Lang.Object
    {
        public string Id => id;
        public string? Description { get; set; }
        public bool BypassDnd { get; private set; }

        public void SetBypassDnd(bool bypass) => BypassDnd = bypass;

        public override string ToString() => $"{id} \"{name}\" {importance}";
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        private static readonly Dictionary<string, NotificationChannel> Channels = new();

        public NotificationChannel? GetNotificationChannel(string id) => Channels.GetValueOrDefault(id);

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Channels[channel.Id] = channel;
            Phone.Log("notification", $"channel {channel}");
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public sealed class AlarmManager : Java.Lang.Object
    {
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Phone.Log("alarm", $"in {triggerAtMillis - Phone.Now} ms: {operation}");
            Phone.PostAt(triggerAtMillis, operation.Send);
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800, Density = 0x1000
    }

    [Flags]
    public enum ForegroundService { TypeShortService = 0x800 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public int Icon { get; set; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }
}
