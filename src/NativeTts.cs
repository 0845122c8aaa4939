/*
 * Wraps one process-wide TextToSpeech engine behind static calls. The engine reports readiness
 * later through OnInit. Until then, SpeakCore keeps only the latest text, and OnInit speaks that
 * text once language and rate are set. Every utterance stops current speech and flushes the queue,
 * so only the newest one is heard.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Speech.Tts;
using Java.Util;

namespace FalconDigital;

/// <summary>
/// Native Android TTS.
/// </summary>
public sealed class NativeTts : Java.Lang.Object, TextToSpeech.IOnInitListener
{
    /// <summary>
    /// Guards creation, so each process has one instance, and the pending text, so the engine's
    /// init callback cannot drain it between a speak call's ready check and its store.
    /// </summary>
    private static readonly object Gate = new();
    private static NativeTts? _instance;

    private TextToSpeech? _tts;
    /// <summary>
    /// Written on the engine's callback thread and read by callers. It stays false if init fails,
    /// so text is then only stored as pending.
    /// </summary>
    private volatile bool _ready;
    /// <summary>
    /// Holds one text, so a newer call overwrites an older one: Speak("a") then Speak("b") before
    /// init speaks only "b".
    /// </summary>
    private string? _pending;

    public static void EnsureStarted()
    {
        lock (Gate)
        {
            if (_instance is not null) return;
            _instance = new NativeTts();
            _instance.Start();
        }
    }

    public static void Speak(string? text)
    {
        EnsureStarted();
        _instance?.SpeakCore(text);
    }

    /// <summary>
    /// Does nothing if the engine was never started, because it skips EnsureStarted.
    /// </summary>
    public static void Stop()
    {
        try
        {
            _instance?._tts?.Stop();
        }
        catch
        {
        }
    }

    private void Start()
    {
        try
        {
            var ctx = Android.App.Application.Context;
            _tts = new TextToSpeech(ctx, this);
        }
        catch
        {
        }
    }

    public void OnInit(OperationResult status)
    {
        _ready = status == OperationResult.Success;
        if (!_ready || _tts is null)
        {
            return;
        }

        try
        {
            // Tries Turkish (Turkey) and falls back to the device locale when its data is missing
            // or unsupported. A rate of 0.95 is slightly slower than normal.
            var locale = new Locale("tr", "TR");
            var result = _tts.SetLanguage(locale);
            if (result == LanguageAvailableResult.MissingData || result == LanguageAvailableResult.NotSupported)
            {
                _tts.SetLanguage(Locale.Default);
            }

            _tts.SetSpeechRate(0.95f);
        }
        catch
        {
        }

        string? pending;
        // _ready is already true here, so a concurrent SpeakCore either stored its text before
        // this swap, and it is spoken below, or sees ready and speaks it itself.
        lock (Gate)
        {
            pending = _pending;
            _pending = null;
        }
        if (!string.IsNullOrWhiteSpace(pending))
        {
            SpeakCore(pending);
        }
    }

    private void SpeakCore(string? text)
    {
        var raw = (text ?? "").Trim();
        if (raw.Length == 0) return;

        lock (Gate)
        {
            // The check and the store share Gate with OnInit's drain; the actual speaking happens
            // outside the lock.
            if (!_ready || _tts is null)
            {
                _pending = raw;
                return;
            }
        }

        try
        {
            KioskPlatform.PrepareAudio();
            _tts.Stop();

            // The overload with an utterance id exists from API 21; older versions use the
            // three-argument form.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                _tts.Speak(raw, QueueMode.Flush, null, "falcon-digital-price");
            }
            else
            {
                _tts.Speak(raw, QueueMode.Flush, null!);
            }
        }
        catch
        {
        }
    }
}
