// Stand-in for the phone's hardware behind Microsoft.Maui.Essentials (a device is not rebuilt here):
// GPS, battery, network, motion sensors, vibrator and haptic engine, with state set from outside.
using System.Reflection;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;

namespace Stubs.Phone;

/// <summary>The stand-in phone; Install plugs a new one in as the package's defaults.</summary>
public sealed class Phone
{
    public readonly Gps Gps = new();
    public readonly PhoneBattery Battery = new();
    public readonly Network Network = new();
    public readonly AccelerometerSensor Accelerometer = new();
    public readonly GyroscopeSensor Gyroscope = new();
    public readonly CompassSensor Compass = new();
    public readonly Haptics Haptics = new();

    public static Phone Install() { var phone = new Phone(); Plug(phone); return phone; }

    /// <summary>Takes the phone away: the package's platform-less defaults throw on every call.</summary>
    public static void Remove() => Plug(null);

    // Each part goes to the static class named after its interface (IBattery: Battery).
    static void Plug(Phone? phone)
    {
        foreach (var part in typeof(Phone).GetFields())
            foreach (var contract in part.FieldType.GetInterfaces())
                contract.Assembly.GetType($"{contract.Namespace}.{contract.Name[1..]}")!
                    .GetMethod(contract.Name == "IConnectivity" ? "SetCurrent" : "SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!
                    .Invoke(null, [phone is null ? null : part.GetValue(phone)]);
    }
}

public sealed class Gps : IGeolocation
{
    public Location? Fix, LastKnown;
    public bool Refused;

    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
    {
        if (Refused) throw new UnauthorizedAccessException();
        cancelToken.ThrowIfCancellationRequested();
        return Task.FromResult(Fix);
    }

    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(LastKnown);
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed;
    /// <summary>
    /// Foreground listening throws here, unlike MAUI, which starts it and raises LocationChanged as
    /// the position changes.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new NotSupportedException();
    public void StopListeningForeground() => throw new NotSupportedException();
}

public sealed class PhoneBattery : IBattery
{
    public double ChargeLevel { get; set; }
    public BatteryState State { get; set; }
    public BatteryPowerSource PowerSource { get; set; }
    /// <summary>
    /// Energy saver status throws here, unlike MAUI, which reports it. Neither battery event is
    /// ever raised here, while MAUI raises them on changes.
    /// </summary>
    public EnergySaverStatus EnergySaverStatus => throw new NotSupportedException();
    public event EventHandler<BatteryInfoChangedEventArgs>? BatteryInfoChanged;
    public event EventHandler<EnergySaverStatusChangedEventArgs>? EnergySaverStatusChanged;
}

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

    /// <summary>
    /// Starting a sensor that is already monitoring just keeps it on here, whereas MAUI throws
    /// InvalidOperationException.
    /// </summary>
    public void Start(SensorSpeed sensorSpeed) => IsMonitoring = IsSupported ? true : throw new NotSupportedException();
    public void Stop() => IsMonitoring = false;

    protected void Push(TArgs reading) { if (IsMonitoring) ReadingChanged?.Invoke(this, reading); }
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
    /// <summary>
    /// The low-pass filter flag is ignored here, unlike MAUI, which smooths the headings when it is
    /// set.
    /// </summary>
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
