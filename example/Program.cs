// The host app's part: install the stand-in phone, register the services, use them through the locator.
using App.Services.DeviceServices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Stubs.Phone;
using UniversalApp.DeviceServices;

Phone.Install();
Phone.Gps.Fix = new Location(48.2082, 16.3738, DateTimeOffset.UtcNow) { Altitude = 171, Accuracy = 8 };
Phone.Gps.LastKnown = new Location(47.0707, 15.4395, DateTimeOffset.UtcNow.AddHours(-1));
(Phone.Battery.ChargeLevel, Phone.Battery.State, Phone.Battery.PowerSource) =
    (0.64, Microsoft.Maui.Devices.BatteryState.Discharging, Microsoft.Maui.Devices.BatteryPowerSource.Battery);
Phone.Network.NetworkAccess = NetworkAccess.Internet;
Phone.Network.ConnectionProfiles = [ConnectionProfile.WiFi];

DeviceServicesRegistration.Register();

Console.WriteLine($"Current position: {await DeviceServiceLocator.Location.GetCurrentLocationAsync()}");
Console.WriteLine($"Last known position: {await DeviceServiceLocator.Location.GetLastKnownLocationAsync()}");

var sensors = DeviceServiceLocator.Sensors;
sensors.StartAccelerometer(r => Console.WriteLine($"Accelerometer: {r}"));
sensors.StartGyroscope(r => Console.WriteLine($"Gyroscope: {r}"));
sensors.StartCompass(r => Console.WriteLine($"Compass: {r}"));
for (var i = 1; i <= 2; i++)
{
    Phone.Accelerometer.Push(0.1 * i, -0.2, 9.8);
    Phone.Gyroscope.Push(0, 0.5 * i, 0);
    Phone.Compass.Push(90 + i);
}
sensors.StopAccelerometer();
sensors.StopGyroscope();
sensors.StopCompass();

Console.WriteLine($"Battery: {sensors.GetBatteryInfo()}");
Console.WriteLine($"Network: {sensors.GetConnectivity()}");

var haptics = DeviceServiceLocator.Haptics;
haptics.PerformClick();
haptics.PerformLongPress();
haptics.Vibrate(TimeSpan.FromMilliseconds(300));
haptics.Cancel();
Console.WriteLine($"Haptics told: {string.Join(", ", Phone.Haptics.Told)}");
