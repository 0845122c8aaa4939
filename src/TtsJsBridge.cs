/*
 * Object exposed to page script. Its speak and cancel methods are exported under those Java names
 * and pass to NativeTts, with null text sent as empty.
 */
using Android.Webkit;
using Java.Interop;

namespace FalconDigital;

/// <summary>JavaScript&apos;ten çağrılan donanım TTS köprüsü.</summary>
public sealed class TtsJsBridge : Java.Lang.Object
{
    [JavascriptInterface]
    [Export("speak")]
    public void Speak(string text) => NativeTts.Speak(text ?? "");

    [JavascriptInterface]
    [Export("cancel")]
    public void Cancel() => NativeTts.Stop();
}
