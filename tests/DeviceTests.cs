using App.Services.DeviceServices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Stubs.Phone;
using MauiBattery = Microsoft.Maui.Devices;

namespace UniversalApp.DeviceServices.Tests;

public sealed class DeviceTests
{
    public DeviceTests()
    {
        Phone.Install();
        DeviceServicesRegistration.Register();
    }

    [Fact]
    public async Task Location_turns_a_fix_into_a_position()
    {
        var time = new DateTimeOffset(2026, 12, 13, 10, 0, 0, TimeSpan.Zero);
        Phone.Gps.Fix = new Location(48.2, 16.4, time) { Altitude = 170, Accuracy = 5 };
        Phone.Gps.LastKnown = new Location(47.1, 15.3, time);

        Assert.Equal(new GeoPosition(48.2, 16.4, 170, 5, time), await DeviceServiceLocator.Location.GetCurrentLocationAsync());
        Assert.Equal(new GeoPosition(47.1, 15.3, null, null, time), await DeviceServiceLocator.Location.GetLastKnownLocationAsync());
    }

    [Fact]
    public async Task Location_is_null_without_a_fix_or_permission()
    {
        Assert.Null(await DeviceServiceLocator.Location.GetCurrentLocationAsync());
        Phone.Gps.Fix = new Location(1, 2);
        Phone.Gps.Refused = true;
        Assert.Null(await DeviceServiceLocator.Location.GetCurrentLocationAsync());
    }

    [Fact]
    public void Sensors_pass_readings_while_monitoring()
    {
        var sensors = DeviceServiceLocator.Sensors;
        var got = new List<string>();
        sensors.StartAccelerometer(r => got.Add($"a {r.X} {r.Y} {r.Z}"));
        sensors.StartGyroscope(r => got.Add($"g {r.X} {r.Y} {r.Z}"));
        sensors.StartCompass(r => got.Add($"c {r.HeadingMagneticNorth} {r.HeadingTrueNorth}"));

        Phone.Accelerometer.Push(0.5, -1, 9.75);
        Phone.Gyroscope.Push(1, 2, 3);
        Phone.Compass.Push(270);

        Assert.Equal(["a 0.5 -1 9.75", "g 1 2 3", "c 270 "], got);
    }

    [Fact]
    public void Sensors_stay_silent_when_stopped_or_unsupported()
    {
        var sensors = DeviceServiceLocator.Sensors;
        var calls = 0;
        Phone.Gyroscope.IsSupported = false;
        sensors.StartGyroscope(_ => calls++);
        sensors.StartAccelerometer(_ => calls++);
        sensors.StopAccelerometer();

        Phone.Gyroscope.Push(1, 2, 3);
        Phone.Accelerometer.Push(1, 2, 3);

        Assert.Equal(0, calls);
        Assert.False(Phone.Gyroscope.IsMonitoring);
    }

    [Fact]
    public void Status_maps_battery_and_first_connection()
    {
        (Phone.Battery.ChargeLevel, Phone.Battery.State, Phone.Battery.PowerSource) =
            (0.8, MauiBattery.BatteryState.Charging, MauiBattery.BatteryPowerSource.Usb);
        Phone.Network.NetworkAccess = NetworkAccess.Internet;
        Phone.Network.ConnectionProfiles = [ConnectionProfile.Cellular, ConnectionProfile.WiFi];

        Assert.Equal(new BatteryInfo(0.8, BatteryState.Charging, BatteryPowerSource.Usb), DeviceServiceLocator.Sensors.GetBatteryInfo());
        Assert.Equal(new ConnectivityInfo(true, "Cellular"), DeviceServiceLocator.Sensors.GetConnectivity());
    }

    [Fact]
    public void Status_falls_back_for_unknown_values()
    {
        var sensors = DeviceServiceLocator.Sensors;
        Assert.Equal(new BatteryInfo(0, BatteryState.Unknown, BatteryPowerSource.Unknown), sensors.GetBatteryInfo());
        Assert.Equal(new ConnectivityInfo(false, "None"), sensors.GetConnectivity());
        Phone.Network.NetworkAccess = NetworkAccess.Internet;
        Assert.Equal(new ConnectivityInfo(true, "Other"), sensors.GetConnectivity());
    }

    [Fact]
    public void Haptics_reach_the_engine_and_the_vibrator()
    {
        var haptics = DeviceServiceLocator.Haptics;
        haptics.PerformClick();
        haptics.PerformLongPress();
        haptics.Vibrate(TimeSpan.FromMilliseconds(300));
        haptics.Cancel();

        Assert.Equal(["Click", "LongPress", "Vibrate 300 ms", "Cancel"], Phone.Haptics.Told);
    }

    [Fact]
    public async Task A_failing_device_gives_null_and_unknown()
    {
        Phone.Remove();

        Assert.Null(await DeviceServiceLocator.Location.GetCurrentLocationAsync());
        Assert.Equal(new BatteryInfo(0, BatteryState.Unknown, BatteryPowerSource.Unknown), DeviceServiceLocator.Sensors.GetBatteryInfo());
        Assert.Equal(new ConnectivityInfo(false, "Unknown"), DeviceServiceLocator.Sensors.GetConnectivity());
        DeviceServiceLocator.Haptics.Vibrate(TimeSpan.FromSeconds(1));
    }
}
