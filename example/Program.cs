// The host app's part: install the stand-in phone, register the services, use them through the locator.
using Android.Nfc;
using App.Services.DeviceServices;
using Maui = Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Stubs.Phone;
using UniversalApp.DeviceServices;

// Phone.Install returns the phone whose GPS, battery, network, sensors and haptics the device
// calls report; its values are set before any service reads them.
var phone = Phone.Install();
phone.Gps.Fix = new Location(48.2082, 16.3738, DateTimeOffset.UtcNow) { Altitude = 171, Accuracy = 8 };
// This last-known fix sets no altitude or accuracy, so those come back null in the position.
phone.Gps.LastKnown = new Location(47.0707, 15.4395, DateTimeOffset.UtcNow.AddHours(-1));
(phone.Battery.ChargeLevel, phone.Battery.State, phone.Battery.PowerSource) = (0.64, Maui.BatteryState.Discharging, Maui.BatteryPowerSource.Battery);
(phone.Network.NetworkAccess, phone.Network.ConnectionProfiles) = (NetworkAccess.Internet, [ConnectionProfile.WiFi]);

// Register must run before the locator is used, because its properties hold null until then.
DeviceServicesRegistration.Register();
Console.WriteLine($"Current: {await DeviceServiceLocator.Location.GetCurrentLocationAsync()}");
Console.WriteLine($"Last known: {await DeviceServiceLocator.Location.GetLastKnownLocationAsync()}");

var sensors = DeviceServiceLocator.Sensors;
// Callbacks are attached before the pushes below, and each push reaches Console.WriteLine only
// while its sensor is started.
sensors.StartAccelerometer(Console.WriteLine);
sensors.StartGyroscope(Console.WriteLine);
sensors.StartCompass(Console.WriteLine);
phone.Accelerometer.Push(0.1, -0.2, 9.8);
phone.Gyroscope.Push(0, 0.5, 0);
phone.Compass.Push(91);
sensors.StopAccelerometer();
sensors.StopGyroscope();
sensors.StopCompass();
Console.WriteLine($"{sensors.GetBatteryInfo()}\n{sensors.GetConnectivity()}");

var haptics = DeviceServiceLocator.Haptics;
haptics.PerformClick();
haptics.PerformLongPress();
haptics.Vibrate(TimeSpan.FromMilliseconds(300));
haptics.Cancel();
Console.WriteLine($"Haptics told: {string.Join(", ", phone.Haptics.Told)}");

// NFC, on the Android build: the app's activity hands each tag intent on while a write is pending.
var nfc = (PluginNfcService)DeviceServiceLocator.Nfc;
nfc.TagDiscovered += (_, tag) => Console.WriteLine($"TagDiscovered: {tag.SerialNumber}");
var card = new Tag { Id = [4, 0x33] };
// The WriteTextAsync argument is evaluated before Touched runs, so the write is already pending
// when the card is touched; the tag's message is read only after the write completes.
Console.WriteLine($"Write: {await Touched(card, nfc.WriteTextAsync("Hello, tag"))}, tag holds {Convert.ToHexString(card.Message!.ToByteArray())}");
// The scan starts listening before the touch, because Discover ignores tags while nothing listens.
var scan = nfc.ScanAsync();
NfcPhone.Touch(card);
Console.WriteLine($"Scanned: {await scan}");
Console.WriteLine($"Clear: {await Touched(card, nfc.ClearTagAsync())}, tag holds {Convert.ToHexString(card.Message!.ToByteArray())}");

// Touches the tag and hands the resulting intent to the service only while a write waits for one,
// then returns the write's task for the caller to await.
Task<bool> Touched(Tag tag, Task<bool> write)
{
    var intent = NfcPhone.Touch(tag);
    if (nfc.HasPendingWrite) nfc.TryWriteFromIntent(intent);
    return write;
}
