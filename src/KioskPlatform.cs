/*
 * Device helpers for the kiosk: opening the system screen where the default home app is chosen,
 * and making media audio audible before speech plays.
 */
using Android.Content;
using Android.Media;
using Android.OS;

namespace FalconDigital;

/// <summary>Cihaz köprüsü: ana ekran seçici ve ses hazırlığı.</summary>
public static class KioskPlatform
{
    public static void OpenHomePicker()
    {
        try
        {
            var ctx = global::Android.App.Application.Context;
            var intent = new Intent("android.settings.HOME_SETTINGS");
            intent.AddFlags(ActivityFlags.NewTask);
            ctx.StartActivity(intent);
            return;
        }
        catch { }

        // Reached only when the home settings screen could not be started; it sends the home
        // launcher intent instead.
        try
        {
            var ctx = global::Android.App.Application.Context;
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            intent.AddFlags(ActivityFlags.NewTask);
            ctx.StartActivity(intent);
        }
        catch { }
    }

    /// <summary>Donanım TTS + fiyat sesi: medya sesinin sessizini kaldırır, kısıksa yarıya açar.</summary>
    public static void PrepareAudio()
    {
        NativeTts.EnsureStarted();
        try
        {
            var am = global::Android.App.Application.Context
                .GetSystemService(Context.AudioService) as AudioManager;
            if (am is null) return;
            am.SetStreamMute(global::Android.Media.Stream.Music, false);
            // Only a volume of zero is raised. With a maximum of 15 it becomes 7, and with a
            // maximum of 1 the division gives 0, which Math.Max lifts to 1. Flags 0 shows no
            // volume UI.
            if (am.GetStreamVolume(global::Android.Media.Stream.Music) <= 0)
            {
                var max = am.GetStreamMaxVolume(global::Android.Media.Stream.Music);
                am.SetStreamVolume(global::Android.Media.Stream.Music, Math.Max(1, max / 2), 0);
            }
        }
        catch { }
    }
}
