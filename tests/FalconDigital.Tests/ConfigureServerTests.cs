using Android;
using Microsoft.Maui.Storage;

namespace FalconDigital.Tests;

public class ConfigureServerTests
{
    [Fact]
    public void Settings_refuses_missing_fields_and_saves_a_local_server()
    {
        Kiosk.Boot();
        Phone.Run("launch");
        Assert.IsType<SettingsPage>(Phone.CurrentPage);
        Assert.DoesNotContain("txtIp", Phone.Screen());

        Phone.Run("tap Kaydet");
        // With every field empty, the display-name alert is the one shown, and nothing is saved.
        Assert.Equal("[alert] Ayarlar: Görünen ad girin.", Phone.Events[^1]);
        Assert.False(KioskSettings.IsConfigured);
        Assert.Equal("", KioskSettings.Mode);

        Kiosk.Run("tap Local sunucu", "type txtDisplayName Mağaza 1", "tap Kaydet");
        // Choosing the local server reveals the IP entry that was hidden in cloud mode.
        Assert.Contains("entry txtIp", Phone.Screen());
        Assert.Equal("[alert] Ayarlar: Sunucu IP girin.", Phone.Events[^1]);
        Assert.False(KioskSettings.IsConfigured);

        Phone.Run("tap rbCloud");
        Assert.DoesNotContain("txtIp", Phone.Screen());
        Kiosk.Run("tap rbLocal", "type txtIp 127.0.0.1", "type txtPort", "tap Kaydet");
        Assert.Equal(("local", "127.0.0.1", "1150", "Mağaza 1"),
            (KioskSettings.Mode, KioskSettings.ServerIp, Preferences.Get("SunucuPort", ""), KioskSettings.DisplayName));
        Assert.IsType<MainPage>(Phone.CurrentPage);
    }

    [Fact]
    public void The_price_url_follows_the_saved_mode_and_escapes_the_display_name()
    {
        Kiosk.Boot();
        KioskSettings.SaveCloud("Mağaza 1");
        // The ğ in Mağaza is the UTF-8 bytes C4 9F and the space is %20, which gives
        // Ma%C4%9Faza%201; t is twelve digits.
        Assert.Matches(@"^https://cloud\.pricecheck\.example/FiyatGor/FiyatGor\.aspx\?t=\d{12}&displayName=Ma%C4%9Faza%201$",
            KioskSettings.BuildFiyatGorUrl());

        // The padding around the IP is trimmed, the blank port becomes 1150, and the apostrophe is
        // escaped to %27.
        KioskSettings.SaveLocal(" 127.0.0.1 ", " ", "O'Brien Market");
        Assert.Matches(@"^http://127\.0\.0\.1:1150/FiyatGor/FiyatGor\.aspx\?t=\d{12}&displayName=O%27Brien%20Market$",
            KioskSettings.BuildFiyatGorUrl());
    }

    [Fact]
    public void A_stored_ip_alone_makes_a_configured_local_kiosk()
    {
        Kiosk.Boot();
        // An unconfigured kiosk has no mode and an empty price URL.
        Assert.Equal((false, "", ""), (KioskSettings.IsConfigured, KioskSettings.Mode, KioskSettings.BuildFiyatGorUrl()));

        Preferences.Set("SunucuIP", "127.0.0.1");
        Assert.Equal((true, "local"), (KioskSettings.IsConfigured, KioskSettings.Mode));
    }
}
