// Stand-in for the Android platform: Android.Content, Android.OS, Android.Media, Android.Net,
// Android.Provider, Android.Util and Android.Views, the members the app calls. Contexts hand their
// requests to the phone (Phone.cs), which logs what a user or the system would notice.
using Android.Content.PM;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string PowerService = "power";
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string AudioService = "audio";

        public Context? ApplicationContext => Android.App.Application.Context;
        public ApplicationInfo? ApplicationInfo { get; } = new();
        public string? PackageName => Phone.PackageName;

        public object? GetSystemService(string name) => Phone.GetSystemService(name);

        public void StartActivity(Intent intent) => Phone.StartActivity(intent);

        public void StartService(Intent service) => Phone.StartService(service);

        /// <summary>
        /// This is the same as StartService here, while Android requires a service started this way
        /// to call StartForeground within a few seconds or it stops the app.
        /// </summary>
        public void StartForegroundService(Intent service) => Phone.StartService(service);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context? context, Intent? intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        ResetTaskIfNeeded = 0x200000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent(string? action) => Action = action;

        public Intent(Context context, Type type) => Component = type;

        public string? Action { get; private set; }
        public Type? Component { get; }
        /// <summary>
        /// This is a list here, so a category added twice appears twice, while Android keeps
        /// categories as a set.
        /// </summary>
        public List<string> Categories { get; } = [];
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri? Data { get; private set; }

        public Intent SetAction(string? action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri? data)
        {
            Data = data;
            return this;
        }

        public override string ToString() => string.Join(" ", new object?[] { Action, Data, Component?.Name }.OfType<object>());
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }

    public sealed class Looper
    {
        public static Looper? MainLooper { get; } = new();
    }

    /// <summary>Runs callbacks on the main looper when they fall due.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Phone.PostAt(Phone.Now + delayMillis, action);
            return true;
        }
    }

    public enum WakeLockFlags { Partial = 1 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock? NewWakeLock(WakeLockFlags levelAndFlags, string? tag) => new(tag);

        /// <summary>A newly installed app is not exempt.</summary>
        public bool IsIgnoringBatteryOptimizations(string? packageName) => false;

        public sealed class WakeLock(string? tag) : Java.Lang.Object
        {
            /// <summary>
            /// This only logs, while Android keeps the CPU awake until the timeout passes or the
            /// lock is released.
            /// </summary>
            public void Acquire(long timeout) => Phone.Log("power", $"wake lock {tag} held for {timeout} ms");
        }
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This is fixed at 34, while on a device it reports the Android version the device
            /// runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3 }

    /// <summary>Keeps mute and volume for each stream; the music stream starts at 0 of 15.</summary>
    public class AudioManager : Java.Lang.Object
    {
        private readonly Dictionary<Stream, int> _volumes = new();
        private readonly HashSet<Stream> _muted = [];

        public void SetStreamMute(Stream stream, bool state)
        {
            if (state ? _muted.Add(stream) : _muted.Remove(stream))
                Phone.Log("audio", $"{stream} {(state ? "muted" : "unmuted")}");
        }

        public int GetStreamVolume(Stream stream) => _volumes.GetValueOrDefault(stream);

        /// <summary>
        /// This is fixed at 15, while on a device the maximum depends on the hardware.
        /// </summary>
        public int GetStreamMaxVolume(Stream stream) => 15;

        public void SetStreamVolume(Stream stream, int index, int flags)
        {
            _volumes[stream] = index;
            Phone.Log("audio", $"{stream} volume {index} of 15");
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string text) => new(text);

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int SymDefAppIcon = 0x1080093;
        }
    }
}

namespace Android.Util
{
    /// <summary>The app imports this namespace and uses none of it.</summary>
    internal static class Namespace { }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80, ShowWhenLocked = 0x80000, TurnScreenOn = 0x200000, DismissKeyguard = 0x400000
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 0x2, Fullscreen = 0x4, LayoutStable = 0x100, LayoutHideNavigation = 0x200, LayoutFullscreen = 0x400,
        ImmersiveSticky = 0x1000
    }

    public enum StatusBarVisibility { Visible = 0 }

    public enum LayerType { None, Software, Hardware }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public View? DecorView { get; } = new();

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }
}
