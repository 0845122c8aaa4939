/*
 * Stores the device setup in app preferences and turns it into the price page address. Cloud mode
 * uses the fixed base URL, and local mode uses a server IP and port. SaveCloud and SaveLocal write
 * the setup, and BuildFiyatGorUrl reads it back through Mode, ServerIp, ServerPort and
 * DisplayName.
 */
using Microsoft.Maui.Storage;

namespace FalconDigital;

/// <summary>Cihaz kurulumu: kendi sunucu (IP/port) veya FalconDigital cloud.</summary>
public static class KioskSettings
{
    public const string ModeCloud = "cloud";
    public const string ModeLocal = "local";
    public const string CloudBaseUrl = "https://cloud.pricecheck.example";

    private const string KeyConfigured = "Configured";
    private const string KeyMode = "ServerMode";
    private const string KeyDisplayName = "DisplayName";
    private const string KeyIp = "SunucuIP";
    private const string KeyPort = "SunucuPort";

    /// <summary>
    /// A stored IP counts as configured even if the Configured flag was never written.
    /// </summary>
    public static bool IsConfigured =>
        Preferences.Get(KeyConfigured, false)
        || !string.IsNullOrWhiteSpace(Preferences.Get(KeyIp, ""));

    public static string Mode
    {
        get
        {
            var m = Preferences.Get(KeyMode, "").Trim().ToLowerInvariant();
            if (m == ModeCloud || m == ModeLocal)
                return m;
            // An unknown or empty stored mode falls back to local when an IP exists. Otherwise it
            // returns an empty string, which BuildFiyatGorUrl handles as local.
            if (!string.IsNullOrWhiteSpace(Preferences.Get(KeyIp, "")))
                return ModeLocal;
            return "";
        }
    }

    /// <summary>Marka / cihaz adı.</summary>
    public static string DisplayName => Preferences.Get(KeyDisplayName, "").Trim();

    public static string ServerIp => Preferences.Get(KeyIp, "").Trim();
    /// <summary>
    /// A stored value of only spaces trims to empty and also gives 1150.
    /// </summary>
    public static string ServerPort => Preferences.Get(KeyPort, "1150").Trim() is { Length: > 0 } p ? p : "1150";

    public static void SaveCloud(string? displayName)
    {
        Preferences.Set(KeyMode, ModeCloud);
        Preferences.Set(KeyDisplayName, (displayName ?? "").Trim());
        Preferences.Set(KeyConfigured, true);
    }

    public static void SaveLocal(string ip, string port, string? displayName)
    {
        Preferences.Set(KeyMode, ModeLocal);
        Preferences.Set(KeyIp, (ip ?? "").Trim());
        Preferences.Set(KeyPort, string.IsNullOrWhiteSpace(port) ? "1150" : port.Trim());
        Preferences.Set(KeyDisplayName, (displayName ?? "").Trim());
        Preferences.Set(KeyConfigured, true);
    }

    public static string BuildFiyatGorUrl()
    {
        var dn = Uri.EscapeDataString(DisplayName);
        // The timestamp changes every second, so each load sends a different query string.
        var t = DateTime.Now.ToString("yyMMddHHmmss");
        var q = $"t={t}";
        if (!string.IsNullOrEmpty(DisplayName))
            q += "&displayName=" + dn;

        if (Mode == ModeCloud)
            return CloudBaseUrl.TrimEnd('/') + "/FiyatGor/FiyatGor.aspx?" + q;

        var ip = ServerIp;
        var port = ServerPort;
        // MainPage shows the settings page when it gets this empty result.
        if (string.IsNullOrEmpty(ip))
            return "";
        return $"http://{ip}:{port}/FiyatGor/FiyatGor.aspx?{q}";
    }
}
