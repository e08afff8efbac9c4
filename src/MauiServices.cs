using App.Services.DeviceServices;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;

#if ANDROID || IOS || MACCATALYST
using Plugin.NFC;
#endif

namespace UniversalApp.DeviceServices;

// ───────────────────────── Location ─────────────────────────

/// <summary>Location backed by .NET MAUI Geolocation.</summary>
public sealed class MauiLocationService : ILocationService
{
    public bool IsSupported => true;

    public async Task<GeoPosition?> GetCurrentLocationAsync(CancellationToken ct = default)
    {
        try
        {
            var req = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
            var loc = await Geolocation.Default.GetLocationAsync(req, ct);
            if (loc == null) return null;
            return new GeoPosition(loc.Latitude, loc.Longitude, loc.Altitude, loc.Accuracy, loc.Timestamp);
        }
        catch (NotSupportedException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
        catch (Exception) { return null; }
    }

    public async Task<GeoPosition?> GetLastKnownLocationAsync()
    {
        try
        {
            var loc = await Geolocation.Default.GetLastKnownLocationAsync();
            if (loc == null) return null;
            return new GeoPosition(loc.Latitude, loc.Longitude, loc.Altitude, loc.Accuracy, loc.Timestamp);
        }
        catch { return null; }
    }
}

// ───────────────────────── Sensors ─────────────────────────

/// <summary>Accelerometer, gyroscope, compass + battery/connectivity status.</summary>
public sealed class MauiSensorsService : ISensorsService
{
    public bool IsAccelerometerSupported => Accelerometer.IsSupported;
    public bool IsGyroscopeSupported => Gyroscope.IsSupported;
    public bool IsCompassSupported => Compass.IsSupported;

    private Action<SensorReading>? _accelCallback;
    private Action<SensorReading>? _gyroCallback;
    private Action<CompassReading>? _compassCallback;

    public void StartAccelerometer(Action<SensorReading> onReading)
    {
        if (!IsAccelerometerSupported) return;
        _accelCallback = onReading;
        Accelerometer.ReadingChanged -= OnAccelerometerReading;
        Accelerometer.ReadingChanged += OnAccelerometerReading;
        if (!Accelerometer.IsMonitoring) Accelerometer.Start(SensorSpeed.UI);
    }

    public void StopAccelerometer()
    {
        if (Accelerometer.IsMonitoring) Accelerometer.Stop();
        Accelerometer.ReadingChanged -= OnAccelerometerReading;
        _accelCallback = null;
    }

    private void OnAccelerometerReading(object? sender, AccelerometerChangedEventArgs e)
    {
        _accelCallback?.Invoke(new SensorReading(
            e.Reading.Acceleration.X,
            e.Reading.Acceleration.Y,
            e.Reading.Acceleration.Z,
            DateTimeOffset.UtcNow));
    }

    public void StartGyroscope(Action<SensorReading> onReading)
    {
        if (!IsGyroscopeSupported) return;
        _gyroCallback = onReading;
        Gyroscope.ReadingChanged -= OnGyroscopeReading;
        Gyroscope.ReadingChanged += OnGyroscopeReading;
        if (!Gyroscope.IsMonitoring) Gyroscope.Start(SensorSpeed.UI);
    }

    public void StopGyroscope()
    {
        if (Gyroscope.IsMonitoring) Gyroscope.Stop();
        Gyroscope.ReadingChanged -= OnGyroscopeReading;
        _gyroCallback = null;
    }

    private void OnGyroscopeReading(object? sender, GyroscopeChangedEventArgs e)
    {
        _gyroCallback?.Invoke(new SensorReading(
            e.Reading.AngularVelocity.X,
            e.Reading.AngularVelocity.Y,
            e.Reading.AngularVelocity.Z,
            DateTimeOffset.UtcNow));
    }

    public void StartCompass(Action<CompassReading> onReading)
    {
        if (!IsCompassSupported) return;
        _compassCallback = onReading;
        Compass.ReadingChanged -= OnCompassReading;
        Compass.ReadingChanged += OnCompassReading;
        if (!Compass.IsMonitoring) Compass.Start(SensorSpeed.UI);
    }

    public void StopCompass()
    {
        if (Compass.IsMonitoring) Compass.Stop();
        Compass.ReadingChanged -= OnCompassReading;
        _compassCallback = null;
    }

    private void OnCompassReading(object? sender, CompassChangedEventArgs e)
    {
        _compassCallback?.Invoke(new CompassReading(
            e.Reading.HeadingMagneticNorth,
            null,
            DateTimeOffset.UtcNow));
    }

    public BatteryInfo GetBatteryInfo()
    {
        try
        {
            var state = Battery.Default.State switch
            {
                Microsoft.Maui.Devices.BatteryState.Charging => App.Services.DeviceServices.BatteryState.Charging,
                Microsoft.Maui.Devices.BatteryState.Full => App.Services.DeviceServices.BatteryState.Full,
                Microsoft.Maui.Devices.BatteryState.Discharging => App.Services.DeviceServices.BatteryState.Discharging,
                Microsoft.Maui.Devices.BatteryState.NotPresent => App.Services.DeviceServices.BatteryState.NotPresent,
                Microsoft.Maui.Devices.BatteryState.NotCharging => App.Services.DeviceServices.BatteryState.NotCharging,
                _ => App.Services.DeviceServices.BatteryState.Unknown,
            };
            var power = Battery.Default.PowerSource switch
            {
                Microsoft.Maui.Devices.BatteryPowerSource.Battery => App.Services.DeviceServices.BatteryPowerSource.Battery,
                Microsoft.Maui.Devices.BatteryPowerSource.AC => App.Services.DeviceServices.BatteryPowerSource.AC,
                Microsoft.Maui.Devices.BatteryPowerSource.Usb => App.Services.DeviceServices.BatteryPowerSource.Usb,
                Microsoft.Maui.Devices.BatteryPowerSource.Wireless => App.Services.DeviceServices.BatteryPowerSource.Wireless,
                _ => App.Services.DeviceServices.BatteryPowerSource.Unknown,
            };
            return new BatteryInfo(Battery.Default.ChargeLevel, state, power);
        }
        catch { return new BatteryInfo(0, App.Services.DeviceServices.BatteryState.Unknown, App.Services.DeviceServices.BatteryPowerSource.Unknown); }
    }

    public ConnectivityInfo GetConnectivity()
    {
        try
        {
            var current = Connectivity.Current;
            var hasInternet = current.NetworkAccess == NetworkAccess.Internet;
            var type = current.ConnectionProfiles.FirstOrDefault() switch
            {
                ConnectionProfile.WiFi => "Wi-Fi",
                ConnectionProfile.Cellular => "Cellular",
                ConnectionProfile.Ethernet => "Ethernet",
                ConnectionProfile.Bluetooth => "Bluetooth",
                _ => hasInternet ? "Other" : "None",
            };
            return new ConnectivityInfo(hasInternet, type);
        }
        catch { return new ConnectivityInfo(false, "Unknown"); }
    }
}

// ───────────────────────── Haptics ─────────────────────────

/// <summary>Tactile feedback via .NET MAUI HapticFeedback + Vibration.</summary>
public sealed class MauiHapticsService : IHapticsService
{
    public bool IsSupported => Vibration.Default.IsSupported;

    public void PerformClick()
    {
        try { HapticFeedback.Default.Perform(HapticFeedbackType.Click); }
        catch (Exception) { /* unsupported — safe to ignore */ }
    }

    public void PerformLongPress()
    {
        try { HapticFeedback.Default.Perform(HapticFeedbackType.LongPress); }
        catch (Exception) { /* unsupported — safe to ignore */ }
    }

    public void Vibrate(TimeSpan duration)
    {
        try { Vibration.Default.Vibrate(duration); }
        catch (Exception) { /* unsupported — safe to ignore */ }
    }

    public void Cancel()
    {
        try { Vibration.Default.Cancel(); }
        catch { }
    }
}

// ───────────────────────── NFC ─────────────────────────

/// <summary>NFC reader/writer, Android-only. Other platforms return unsupported/disabled.</summary>
public sealed class PluginNfcService : INfcService, IDisposable
{
    private TaskCompletionSource<NfcTag?>? _scanTcs;
    private TaskCompletionSource<bool>? _writeTcs;
    private string? _pendingWriteText;

#if ANDROID
    public bool IsSupported => CrossNFC.IsSupported;
    public bool IsEnabled => CrossNFC.IsSupported && CrossNFC.Current.IsEnabled;
#else
    public bool IsSupported => false;
    public bool IsEnabled => false;
#endif

    public bool HasPendingWrite => _pendingWriteText != null && _writeTcs != null;

    public event EventHandler<NfcTag>? TagDiscovered;

    public void Initialize()
    {
#if ANDROID
        if (!IsSupported) return;
        CrossNFC.Current.OnMessageReceived += OnMessageReceived;
#endif
    }

    public Task<NfcTag?> ScanAsync(CancellationToken ct = default)
    {
#if ANDROID
        if (!IsEnabled) return Task.FromResult<NfcTag?>(null);
        _scanTcs?.TrySetResult(null);
        var tcs = _scanTcs = new TaskCompletionSource<NfcTag?>();
        ct.Register(() => tcs.TrySetResult(null));
        try { CrossNFC.Current.StartListening(); }
        catch (Exception) { _scanTcs.TrySetResult(null); }
        return _scanTcs.Task;
#else
        return Task.FromResult<NfcTag?>(null);
#endif
    }

#if ANDROID
    private void OnMessageReceived(ITagInfo tagInfo)
    {
        if (tagInfo?.Records == null) return;
        var content = string.Join(
            " | ",
            tagInfo.Records.Where(r => r.Payload != null).Select(r => r.Message));
        var tag = new NfcTag(tagInfo.SerialNumber ?? "unknown", string.IsNullOrEmpty(content) ? null : content, tagInfo.IsWritable);
        TagDiscovered?.Invoke(this, tag);
        _scanTcs?.TrySetResult(tag);
    }
#endif

    public Task<bool> WriteTextAsync(string text, CancellationToken ct = default)
    {
#if ANDROID
        if (!IsEnabled)
            return Task.FromResult(false);

        _writeTcs?.TrySetResult(false);
        var tcs = _writeTcs = new TaskCompletionSource<bool>();
        _pendingWriteText = text;
        ct.Register(() =>
        {
            if (tcs.TrySetResult(false)) _pendingWriteText = null;
        });
        try { CrossNFC.Current.StartListening(); }
        catch (Exception) { _pendingWriteText = null; _writeTcs.TrySetResult(false); }
        return _writeTcs.Task;
#else
        return Task.FromResult(false);
#endif
    }

#if ANDROID
    public bool TryWriteFromIntent(Android.Content.Intent? intent)
    {
        if (intent == null || _pendingWriteText == null || _writeTcs == null) return false;

        var textToWrite = _pendingWriteText;
        _pendingWriteText = null;
        try { CrossNFC.Current.StopListening(); } catch { }

        try
        {
            if (intent.GetParcelableExtra(Android.Nfc.NfcAdapter.ExtraTag) is not Android.Nfc.Tag androidTag)
            { _writeTcs.TrySetResult(false); _writeTcs = null; return true; }

            var ndef = Android.Nfc.Tech.Ndef.Get(androidTag);
            if (ndef == null) { _writeTcs.TrySetResult(false); _writeTcs = null; return true; }

            ndef.Connect();
            try
            {
                if (!ndef.IsWritable)
                { _writeTcs.TrySetResult(false); _writeTcs = null; return true; }

                // Build RTD_TEXT record
                var langBytes = System.Text.Encoding.ASCII.GetBytes("en");
                var textBytes = System.Text.Encoding.UTF8.GetBytes(textToWrite);
                var payload = new byte[1 + langBytes.Length + textBytes.Length];
                payload[0] = (byte)langBytes.Length;
                Array.Copy(langBytes, 0, payload, 1, langBytes.Length);
                Array.Copy(textBytes, 0, payload, 1 + langBytes.Length, textBytes.Length);

                var record = new Android.Nfc.NdefRecord(Android.Nfc.NdefRecord.TnfWellKnown,
                    Android.Nfc.NdefRecord.RtdText?.ToArray(), Array.Empty<byte>(), payload);
                var message = new Android.Nfc.NdefMessage(new[] { record });

                if (ndef.MaxSize < message.ToByteArray().Length)
                { _writeTcs.TrySetResult(false); _writeTcs = null; return true; }

                ndef.WriteNdefMessage(message);
                _writeTcs.TrySetResult(true);
                _writeTcs = null;
            }
            finally { ndef.Close(); }
        }
        catch (Exception) { _writeTcs?.TrySetResult(false); _writeTcs = null; }
        return true;
    }
#endif

    public Task<bool> ClearTagAsync(CancellationToken ct = default) => WriteTextAsync("", ct);

    public void StopScan()
    {
#if ANDROID
        try { CrossNFC.Current.StopListening(); } catch { }
#endif
        _scanTcs?.TrySetResult(null);
        _scanTcs = null;
        _pendingWriteText = null;
        _writeTcs?.TrySetResult(false);
        _writeTcs = null;
    }

    public void Dispose()
    {
        StopScan();
#if ANDROID
        if (IsSupported)
            CrossNFC.Current.OnMessageReceived -= OnMessageReceived;
#endif
    }
}
