// Stand-in for Xamarin.Essentials, whose served build throws off a device. Preferences do the real
// work, kept in a file in the app's data folder so that settings survive a restart; the device,
// its display, the app's name and version and the mail composer are plain stand-ins for this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static string _loadedPath;
        private static Dictionary<string, string> _values;

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Preferences.txt");

        public static string Get(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;
        public static bool Get(string key, bool defaultValue) => Values.TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;
        public static int Get(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static long Get(string key, long defaultValue) => Values.TryGetValue(key, out var value) ? long.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static DateTime Get(string key, DateTime defaultValue) => Values.TryGetValue(key, out var value) ? DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture)) : defaultValue;

        public static void Set(string key, string value) => Store(key, value);
        public static void Set(string key, bool value) => Store(key, value.ToString());
        public static void Set(string key, int value) => Store(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => Store(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, DateTime value) => Store(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        public static bool ContainsKey(string key) => Values.ContainsKey(key);

        public static void Remove(string key)
        {
            Values.Remove(key);
            Save();
        }

        /// <summary>
        /// Read again whenever the data folder changes; one line a key, "key=value", with
        /// backslashes and line breaks escaped in the value.
        /// </summary>
        private static Dictionary<string, string> Values
        {
            get
            {
                if (_loadedPath != FilePath)
                {
                    _loadedPath = FilePath;
                    _values = new Dictionary<string, string>();
                    if (File.Exists(_loadedPath))
                    {
                        foreach (var line in File.ReadAllLines(_loadedPath))
                        {
                            var separator = line.IndexOf('=');
                            _values[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
                        }
                    }
                }
                return _values;
            }
        }

        private static void Store(string key, string value)
        {
            // A null string removes the key, as the platform preferences do.
            if (value == null)
            {
                Values.Remove(key);
            }
            else
            {
                Values[key] = value;
            }
            Save();
        }

        private static void Save() =>
            File.WriteAllLines(_loadedPath, _values.Select(p => p.Key + "=" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
    }

    public enum DeviceType
    {
        Physical,
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;
        private DevicePlatform(string name) { _name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _name;
        private DeviceIdiom(string name) { _name = name; }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public bool Equals(DeviceIdiom other) => _name == other._name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    /// <summary>
    /// This machine, reported as the Android phone that the app is written for.
    /// </summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// Manufacturer is the fixed word Generic and Model is this machine's name;
        /// Xamarin.Essentials reads both from the device.
        /// </summary>
        public static string Manufacturer => "Generic";
        public static string Model => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Physical;
    }

    public readonly struct DisplayInfo
    {
        public double Width { get; }
        public double Height { get; }
        public DisplayInfo(double width, double height) { Width = width; Height = height; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// This stub returns a fixed 1080 by 2160 display with no density, orientation or rotation,
        /// where Xamarin.Essentials reports the device's own screen.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2160);
    }

    public static class AppInfo
    {
        /// <summary>
        /// The package name is the entry assembly's name, and the version and build come from the
        /// assembly that holds this class, not from the app's package as on a device.
        /// </summary>
        public static string PackageName => System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;
        public static string VersionString => typeof(AppInfo).Assembly.GetName().Version.ToString(2);
        public static string BuildString => typeof(AppInfo).Assembly.GetName().Version.Build.ToString(CultureInfo.InvariantCulture);
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class EmailMessage
    {
        public List<string> To { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// The mail composer keeps what it was handed; where no mail app is set up it throws, as the
    /// platform does.
    /// </summary>
    public static class Email
    {
        public static bool HasMailApp { get; set; } = true;
        public static List<EmailMessage> Composed { get; } = new List<EmailMessage>();

        public static Task ComposeAsync(EmailMessage message)
        {
            if (!HasMailApp)
            {
                throw new FeatureNotSupportedException("No mail app is set up");
            }
            Composed.Add(message);
            return Task.CompletedTask;
        }
    }
}
