namespace App.Services.DeviceServices;

/// <summary>A position fix.</summary>
public sealed record GeoPosition(double Latitude, double Longitude, double? Altitude, double? Accuracy, DateTimeOffset Timestamp);

/// <summary>One reading of a three-axis sensor.</summary>
public sealed record SensorReading(float X, float Y, float Z, DateTimeOffset Timestamp);

/// <summary>A compass heading in degrees.</summary>
public sealed record CompassReading(double HeadingMagneticNorth, double? HeadingTrueNorth, DateTimeOffset Timestamp);

/// <summary>Battery charge (0 to 1), state and power source.</summary>
public sealed record BatteryInfo(double ChargeLevel, BatteryState State, BatteryPowerSource PowerSource);

/// <summary>Internet access and the kind of the first connection.</summary>
public sealed record ConnectivityInfo(bool HasInternet, string ConnectionType);

/// <summary>A tag read over NFC.</summary>
public sealed record NfcTag(string SerialNumber, string? Content, bool IsWritable);

public enum BatteryState { Unknown, Charging, Discharging, Full, NotCharging, NotPresent }

public enum BatteryPowerSource { Unknown, Battery, AC, Usb, Wireless }

/// <summary>The device's position.</summary>
public interface ILocationService
{
    bool IsSupported { get; }
    Task<GeoPosition?> GetCurrentLocationAsync(CancellationToken ct = default);
    Task<GeoPosition?> GetLastKnownLocationAsync();
}

/// <summary>Motion sensors, battery and network status.</summary>
public interface ISensorsService
{
    bool IsAccelerometerSupported { get; }
    bool IsGyroscopeSupported { get; }
    bool IsCompassSupported { get; }
    void StartAccelerometer(Action<SensorReading> onReading);
    void StopAccelerometer();
    void StartGyroscope(Action<SensorReading> onReading);
    void StopGyroscope();
    void StartCompass(Action<CompassReading> onReading);
    void StopCompass();
    BatteryInfo GetBatteryInfo();
    ConnectivityInfo GetConnectivity();
}

/// <summary>Tactile feedback.</summary>
public interface IHapticsService
{
    bool IsSupported { get; }
    void PerformClick();
    void PerformLongPress();
    void Vibrate(TimeSpan duration);
    void Cancel();
}

/// <summary>NFC tag reading and writing.</summary>
public interface INfcService
{
    bool IsSupported { get; }
    bool IsEnabled { get; }
    event EventHandler<NfcTag>? TagDiscovered;
    Task<NfcTag?> ScanAsync(CancellationToken ct = default);
    Task<bool> WriteTextAsync(string text, CancellationToken ct = default);
    Task<bool> ClearTagAsync(CancellationToken ct = default);
    void StopScan();
}

/// <summary>Where the app reaches the services that the platform registered.</summary>
public static class DeviceServiceLocator
{
    public static ILocationService Location { get; private set; } = null!;
    public static ISensorsService Sensors { get; private set; } = null!;
    public static IHapticsService Haptics { get; private set; } = null!;
    public static INfcService Nfc { get; private set; } = null!;

    public static void Register(ILocationService location, ISensorsService sensors, IHapticsService haptics, INfcService nfc)
    {
        Location = location;
        Sensors = sensors;
        Haptics = haptics;
        Nfc = nfc;
    }
}
