// Stand-in for the phone's hardware behind Microsoft.Maui.Essentials (a device is not rebuilt here):
// GPS, battery, network, motion sensors, vibrator and haptic engine, with state set from outside.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;

namespace Stubs.Phone;

/// <summary>The stand-in phone; Install plugs a fresh one in as the package's defaults.</summary>
public static class Phone
{
    public static Gps Gps { get; private set; } = new();
    public static PhoneBattery Battery { get; private set; } = new();
    public static Network Network { get; private set; } = new();
    public static AccelerometerSensor Accelerometer { get; private set; } = new();
    public static GyroscopeSensor Gyroscope { get; private set; } = new();
    public static CompassSensor Compass { get; private set; } = new();
    public static Haptics Haptics { get; private set; } = new();

    public static void Install()
    {
        (Gps, Battery, Network, Accelerometer, Gyroscope, Compass, Haptics) = (new(), new(), new(), new(), new(), new(), new());
        Plug(Gps, Battery, Network, Accelerometer, Gyroscope, Compass, Haptics, Haptics);
    }

    /// <summary>Takes the phone away: the package's platform-less defaults throw on every call.</summary>
    public static void Remove() => Plug(null, null, null, null, null, null, null, null);

    static void Plug(params object?[] parts)
    {
        Type[] owners = [typeof(Geolocation), typeof(Microsoft.Maui.Devices.Battery), typeof(Connectivity),
            typeof(Microsoft.Maui.Devices.Sensors.Accelerometer), typeof(Microsoft.Maui.Devices.Sensors.Gyroscope),
            typeof(Microsoft.Maui.Devices.Sensors.Compass), typeof(Vibration), typeof(HapticFeedback)];
        for (var i = 0; i < owners.Length; i++)
            owners[i].GetMethod(owners[i] == typeof(Connectivity) ? "SetCurrent" : "SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, [parts[i]]);
    }
}

/// <summary>The GPS: the current fix or none, a refused permission, the last known fix.</summary>
public sealed class Gps : IGeolocation
{
    public Location? Fix { get; set; }
    public Location? LastKnown { get; set; }
    public bool Refused { get; set; }

    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
    {
        if (Refused) throw new UnauthorizedAccessException("Location permission refused.");
        cancelToken.ThrowIfCancellationRequested();
        return Task.FromResult(Fix);
    }

    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(LastKnown);
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed;
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new NotSupportedException();
    public void StopListeningForeground() => throw new NotSupportedException();
}

/// <summary>The battery.</summary>
public sealed class PhoneBattery : IBattery
{
    public double ChargeLevel { get; set; }
    public BatteryState State { get; set; }
    public BatteryPowerSource PowerSource { get; set; }
    public EnergySaverStatus EnergySaverStatus => throw new NotSupportedException();
    public event EventHandler<BatteryInfoChangedEventArgs>? BatteryInfoChanged;
    public event EventHandler<EnergySaverStatusChangedEventArgs>? EnergySaverStatusChanged;
}

/// <summary>The radio: network access and connection profiles.</summary>
public sealed class Network : IConnectivity
{
    public NetworkAccess NetworkAccess { get; set; }
    public IEnumerable<ConnectionProfile> ConnectionProfiles { get; set; } = [];
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

/// <summary>A motion sensor that passes a pushed reading on only while it is monitoring.</summary>
public abstract class Sensor<TArgs>
{
    public bool IsSupported { get; set; } = true;
    public bool IsMonitoring { get; private set; }
    public event EventHandler<TArgs>? ReadingChanged;

    public void Start(SensorSpeed sensorSpeed) => IsMonitoring = IsSupported ? true : throw new FeatureNotSupportedException();
    public void Stop() => IsMonitoring = false;

    protected void Push(TArgs reading)
    {
        if (IsMonitoring) ReadingChanged?.Invoke(this, reading);
    }
}

public sealed class AccelerometerSensor : Sensor<AccelerometerChangedEventArgs>, IAccelerometer
{
    public event EventHandler? ShakeDetected;
    public void Push(double x, double y, double z) => Push(new AccelerometerChangedEventArgs(new AccelerometerData(x, y, z)));
}

public sealed class GyroscopeSensor : Sensor<GyroscopeChangedEventArgs>, IGyroscope
{
    public void Push(double x, double y, double z) => Push(new GyroscopeChangedEventArgs(new GyroscopeData(x, y, z)));
}

public sealed class CompassSensor : Sensor<CompassChangedEventArgs>, ICompass
{
    public void Start(SensorSpeed sensorSpeed, bool applyLowPassFilter) => Start(sensorSpeed);
    public void Push(double headingMagneticNorth) => Push(new CompassChangedEventArgs(new CompassData(headingMagneticNorth)));
}

/// <summary>The vibrator and the haptic engine; Told records what they were asked to do.</summary>
public sealed class Haptics : IVibration, IHapticFeedback
{
    public List<string> Told { get; } = [];
    public bool IsSupported => true;
    public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
    public void Vibrate(TimeSpan duration) => Told.Add($"Vibrate {duration.TotalMilliseconds} ms");
    public void Cancel() => Told.Add("Cancel");
    public void Perform(HapticFeedbackType type) => Told.Add(type.ToString());
}
