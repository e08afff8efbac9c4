/*
 * Exercises the four services that DeviceServicesRegistration puts on the static
 * DeviceServiceLocator, driving each one through the phone that Phone.Install sets up. xUnit
 * creates a new DeviceTests for each test, so every test installs a phone in the field initializer
 * and registers again in the constructor before its body runs. The locator and the phone are
 * process-wide static state, which is why test parallelization is turned off for the whole
 * assembly. Each test sets values on the phone, calls a service and compares the answer with a
 * record or with the phone's own log.
 */
using App.Services.DeviceServices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Stubs.Phone;
using Maui = Microsoft.Maui.Devices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UniversalApp.DeviceServices.Tests;

public sealed class DeviceTests
{
    private readonly Phone _phone = Phone.Install();

    public DeviceTests() => DeviceServicesRegistration.Register();

    private static ISensorsService Sensors => DeviceServiceLocator.Sensors;

    [Fact]
    public void Register_puts_the_four_services_on_the_locator()
    {
        Assert.IsType<MauiLocationService>(DeviceServiceLocator.Location);
        Assert.IsType<MauiSensorsService>(DeviceServiceLocator.Sensors);
        Assert.IsType<MauiHapticsService>(DeviceServiceLocator.Haptics);
        Assert.IsType<PluginNfcService>(DeviceServiceLocator.Nfc);
    }

    [Fact]
    public async Task Location_turns_a_fix_into_a_position()
    {
        var time = DateTimeOffset.UnixEpoch;
        _phone.Gps.Fix = new Location(48.2, 16.4, time) { Altitude = 170, Accuracy = 5 };
        _phone.Gps.LastKnown = new Location(47.1, 15.3, time);

        // The fix's altitude 170 and accuracy 5 carry into the GeoPosition; the last-known
        // Location sets neither, so both come back null.
        Assert.Equal(new GeoPosition(48.2, 16.4, 170, 5, time), await DeviceServiceLocator.Location.GetCurrentLocationAsync());
        Assert.Equal(new GeoPosition(47.1, 15.3, null, null, time), await DeviceServiceLocator.Location.GetLastKnownLocationAsync());
    }

    [Fact]
    public async Task Location_is_null_without_a_fix_or_permission()
    {
        // Nothing has been set yet, so with no fix the answer is null; a fix with permission
        // refused must also give null.
        Assert.Null(await DeviceServiceLocator.Location.GetCurrentLocationAsync());
        _phone.Gps.Fix = new Location(1, 2);
        _phone.Gps.Refused = true;
        Assert.Null(await DeviceServiceLocator.Location.GetCurrentLocationAsync());
    }

    [Fact]
    public void Sensors_pass_readings_while_monitoring()
    {
        var got = new List<string>();
        Sensors.StartAccelerometer(r => got.Add($"a {r.X} {r.Y} {r.Z}"));
        Sensors.StartGyroscope(r => got.Add($"g {r.X} {r.Y} {r.Z}"));
        Sensors.StartCompass(r => got.Add($"c {r.HeadingMagneticNorth} {r.HeadingTrueNorth}"));

        _phone.Accelerometer.Push(0.5, -1, 9.75);
        _phone.Gyroscope.Push(1, 2, 3);
        _phone.Compass.Push(270);

        // HeadingTrueNorth is null here, and a null in an interpolated string prints as nothing,
        // which leaves the trailing space in "c 270 ".
        Assert.Equal(["a 0.5 -1 9.75", "g 1 2 3", "c 270 "], got);
    }

    [Fact]
    public void Sensors_stay_silent_when_stopped_or_unsupported()
    {
        var calls = 0;
        // With the gyroscope unsupported, StartGyroscope must not subscribe; the accelerometer is
        // stopped before any push, so neither callback may fire.
        _phone.Gyroscope.IsSupported = false;
        Sensors.StartGyroscope(_ => calls++);
        Sensors.StartAccelerometer(_ => calls++);
        Sensors.StopAccelerometer();

        _phone.Gyroscope.Push(1, 2, 3);
        _phone.Accelerometer.Push(1, 2, 3);

        Assert.Equal(0, calls);
    }

    [Fact]
    public void Status_maps_battery_and_first_connection()
    {
        (_phone.Battery.ChargeLevel, _phone.Battery.State, _phone.Battery.PowerSource) =
            (0.8, Maui.BatteryState.Charging, Maui.BatteryPowerSource.Usb);
        _phone.Network.NetworkAccess = NetworkAccess.Internet;
        _phone.Network.ConnectionProfiles = [ConnectionProfile.Cellular, ConnectionProfile.WiFi];

        Assert.Equal(new BatteryInfo(0.8, BatteryState.Charging, BatteryPowerSource.Usb), Sensors.GetBatteryInfo());
        // Only the first connection profile names the type: Cellular is listed ahead of WiFi, so
        // WiFi is ignored.
        Assert.Equal(new ConnectivityInfo(true, "Cellular"), Sensors.GetConnectivity());
    }

    [Fact]
    public void Status_falls_back_for_unknown_values_and_a_failing_device()
    {
        // With nothing set, battery falls back to 0 and Unknown and connectivity to no internet
        // and "None"; internet with no profile listed gives "Other".
        Assert.Equal(new BatteryInfo(0, BatteryState.Unknown, BatteryPowerSource.Unknown), Sensors.GetBatteryInfo());
        Assert.Equal(new ConnectivityInfo(false, "None"), Sensors.GetConnectivity());
        _phone.Network.NetworkAccess = NetworkAccess.Internet;
        Assert.Equal(new ConnectivityInfo(true, "Other"), Sensors.GetConnectivity());

        // With the phone removed, battery gives the same fallback while connectivity reports no
        // internet and "Unknown".
        Phone.Remove();
        Assert.Equal(new BatteryInfo(0, BatteryState.Unknown, BatteryPowerSource.Unknown), Sensors.GetBatteryInfo());
        Assert.Equal(new ConnectivityInfo(false, "Unknown"), Sensors.GetConnectivity());
    }

    [Fact]
    public void Haptics_reach_the_engine_and_the_vibrator()
    {
        var haptics = DeviceServiceLocator.Haptics;
        haptics.PerformClick();
        haptics.PerformLongPress();
        haptics.Vibrate(TimeSpan.FromMilliseconds(300));
        haptics.Cancel();

        // Told logs each call in order, with the vibration length written in milliseconds.
        Assert.Equal(["Click", "LongPress", "Vibrate 300 ms", "Cancel"], _phone.Haptics.Told);
    }
}
