// Stand-in for Xam.Plugin.DeviceInfo: the device is this machine, named as Xamarin.Essentials'
// stand-in names it.
namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Manufacturer { get; }
        string Model { get; }
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        public string Manufacturer => Xamarin.Essentials.DeviceInfo.Manufacturer;
        public string Model => Xamarin.Essentials.DeviceInfo.Model;
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }
}
