// Stand-in for the ASCOM platform, the host framework of these drivers, which no registry here
// serves: only the members that this project calls.
using System;
using System.Collections.Generic;

namespace ASCOM
{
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
