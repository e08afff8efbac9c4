/*
 * Creates one instance of each device service and registers them all with the locator,
 * initializing the NFC service first.
 */
using App.Services.DeviceServices;

namespace UniversalApp.DeviceServices;

/// <summary>Wires the platform implementations into the static service locator.</summary>
public static class DeviceServicesRegistration
{
    public static void Register()
    {
        var nfc = new PluginNfcService();
        // On supported Android devices, this hooks the handler that completes ScanAsync, so it
        // must run before any scan starts.
        nfc.Initialize();
        DeviceServiceLocator.Register(
            new MauiLocationService(),
            new MauiSensorsService(),
            new MauiHapticsService(),
            nfc);
    }
}
