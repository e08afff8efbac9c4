using App.Services.DeviceServices;
using UniversalApp.DeviceServices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UniversalApp.DeviceServices.Tests;

public sealed class RegistrationTests
{
    [Fact]
    public void Register_puts_the_four_services_on_the_locator()
    {
        DeviceServicesRegistration.Register();

        Assert.IsType<MauiLocationService>(DeviceServiceLocator.Location);
        Assert.IsType<MauiSensorsService>(DeviceServiceLocator.Sensors);
        Assert.IsType<MauiHapticsService>(DeviceServiceLocator.Haptics);
        Assert.IsType<PluginNfcService>(DeviceServiceLocator.Nfc);
    }
}
