// Stand-in for the ASCOM platform, the host framework of these drivers, which no registry here
// serves: only the members that this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ASCOM
{
    /// <summary>
    /// Derives straight from Exception, as do the three exception classes below. ASCOM's own
    /// exceptions derive from DriverException, which carries an ASCOM error number, so a catch of
    /// DriverException does not see these.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }

    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message) { }

        public InvalidValueException(string propertyOrMethod, string value, string range)
            : base(string.Format("{0}: {1} is not a valid value. {2}", propertyOrMethod, value, range)) { }
    }

    public class ActionNotImplementedException : Exception
    {
        public ActionNotImplementedException() : base("Action is not implemented") { }

        public ActionNotImplementedException(string message) : base(message) { }
    }

    public class MethodNotImplementedException : Exception
    {
        public MethodNotImplementedException(string method) : base(method + " is not implemented") { }
    }
}

namespace ASCOM.Common.DeviceInterfaces
{
    public interface IFilterWheelV2 : IDisposable
    {
        IList<string> SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw = false);
        bool CommandBool(string command, bool raw = false);
        string CommandString(string command, bool raw = false);
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        int[] FocusOffsets { get; }
        string[] Names { get; }
        short Position { get; set; }
    }
}

namespace ASCOM.Alpaca.Discovery
{
    public class AlpacaConfiguredDevice
    {
        public AlpacaConfiguredDevice(string deviceName, string deviceType, int deviceNumber, string uniqueId)
        {
            DeviceName = deviceName;
            DeviceType = deviceType;
            DeviceNumber = deviceNumber;
            UniqueID = uniqueId;
        }

        public string DeviceName { get; }
        public string DeviceType { get; }
        public int DeviceNumber { get; }
        public string UniqueID { get; }
    }
}

namespace ASCOM.DeviceInterface
{
    public interface IFilterWheelV2
    {
        void SetupDialog();
        ArrayList SupportedActions { get; }
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void Dispose();
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        int[] FocusOffsets { get; }
        string[] Names { get; }
        short Position { get; set; }
    }
}

namespace ASCOM.Utilities
{
    /// <summary>
    /// The per-driver settings store, kept as lines "driver ID\sub key\name=value" in
    /// ASCOM/Profile.txt under the user's application data folder (~/.config on Linux).
    /// </summary>
    public class Profile
    {
        private static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASCOM", "Profile.txt");

        /// <summary>
        /// Keys leave out the device type, unlike ASCOM's Profile, which files each driver's values
        /// under its device type.
        /// </summary>
        private static string Key(string driverId, string name, string subKey) => (subKey == "" ? driverId : driverId + "\\" + subKey) + "\\" + name;

        private static Dictionary<string, string> Read()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file).Where(l => l.Contains("=")))
                    values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return values;
        }

        public string GetValue(string driverId, string name, string subKey, string defaultValue)
        {
            return Read().TryGetValue(Key(driverId, name, subKey), out string value) ? value : defaultValue;
        }

        public void WriteValue(string driverId, string name, string value, string subKey)
        {
            Dictionary<string, string> values = Read();
            values[Key(driverId, name, subKey)] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
