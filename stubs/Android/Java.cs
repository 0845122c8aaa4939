// Stand-in for the Android platform: Java interop, Java.Lang, Java.Util, AndroidX.Core and the
// resource designer base, the members the app calls.
using Android.App;
using Android.Content;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// This does nothing, while in .NET for Android disposing releases the handle to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public static class JavaSystem
    {
        /// <summary>The phone's clock, which moves on only while the phone waits.</summary>
        public static long CurrentTimeMillis() => Android.Phone.Now;
    }
}

namespace Java.Util
{
    public sealed class Locale(string language, string country) : Java.Lang.Object
    {
        /// <summary>
        /// This is fixed to en_US, while on a device it follows the user's language settings.
        /// </summary>
        public static Locale Default { get; } = new("en", "US");

        public override string ToString() => $"{language}_{country}";
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute(string name) : Attribute
    {
        public string Name => name;
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const string CategoryAlarm = "alarm";

        public class Builder : Java.Lang.Object
        {
            private readonly List<string> _parts = [];
            private string? _title, _text;

            public Builder(Context context, string channelId) => _parts.Add(channelId);

            private Builder Add(string part)
            {
                _parts.Add(part);
                return this;
            }

            public Builder SetContentTitle(string? title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string? text)
            {
                _text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon) => Add($"icon {icon}");
            public Builder SetContentIntent(PendingIntent? intent) => Add($"opens {intent}");
            public Builder SetOngoing(bool ongoing) => ongoing ? Add("ongoing") : this;
            public Builder SetPriority(int priority) => Add($"priority {priority}");
            public Builder SetCategory(string? category) => Add($"category {category}");
            public Builder SetAutoCancel(bool autoCancel) => autoCancel ? Add("auto-cancel") : this;
            public Builder SetFullScreenIntent(PendingIntent? intent, bool highPriority) => Add($"full screen {intent}");

            public Notification Build() => new($"\"{_title}: {_text}\" ({string.Join(", ", _parts)})");
        }
    }

    public sealed class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new();

        /// <summary>
        /// This only logs, while Android posts the notification and drops it when notifications are
        /// not permitted.
        /// </summary>
        public void Notify(int id, Notification notification) => Android.Phone.Log("notification", $"#{id} {notification}");
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>The app imports this namespace and uses none of it.</summary>
    internal static class Namespace { }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant { }
}
