/*
 * Presents a filter wheel on a serial port as an ASCOM IFilterWheelV2 and Alpaca device by passing
 * calls to a driver object built from the port name. Connected is passed straight to the driver,
 * and the main ASCOM members call VerifyConnected first, while most extension members read the
 * driver with no check. Positions are 0-based for callers and 1-based for the driver, with -1
 * while it moves or homes. Only one wheel ID exists, the one the driver reports, so methods taking
 * a wheel ID mostly ignore it or check it against that ID.
 */
using Optec.FilterWheels.IFW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using System.Reflection;
using ASCOM.Alpaca.Discovery;
using ASCOM;
using IFW_Driver = Optec.FilterWheels.IFW;

namespace FilterWheelManager
{
    public class IFW : IFilterWheelExtensions, IAlpacaDevice
    {
        #region Properties

        /// <summary>
        /// Driver object created in the constructor, shared by every member, and released in
        /// Dispose.
        /// </summary>
        internal IFW_Driver.IFW Instance;

        #endregion  Properties
        #region Instance Control

        /// <summary>
        /// Builds the Alpaca configuration and then the driver for the given port; the port is not
        /// opened until Connected is set to true.
        /// </summary>
        public IFW(int DeviceID, string UUID, string Port)
        {
            Configuration = new AlpacaConfiguredDevice(this.Name, "FilterWheel", DeviceID, UUID);
            Instance = new IFW_Driver.IFW(Port);
        }

        /// <summary>
        /// Leaves Configuration null, since no Alpaca data is given.
        /// </summary>
        public IFW(string Port)
        {
            Instance = new IFW_Driver.IFW(Port);
        }

        #endregion Instance Control

        #region IFilterWheelV2 Implementation

        public IList<string> SupportedActions
        {
            get
            {
                return new List<string>() { "Home", "WheelName", "WheelID", "SerialNumber", "FirmwareVersion" };
            }
        }

        public string Action(string actionName, string actionParameters)
        {
            switch (actionName)
            {
                case "Home":
                    // Blocks until homing finishes, then returns an empty result.
                    Instance.Home().Wait();
                    return string.Empty;
                case "WheelName":
                    return $"Wheel-{Instance.WheelID}";
                case "WheelID":
                    return Instance.WheelID.ToString();
                case "SerialNumber":
                    return Instance.SerialNumber.ToString();
                case "FirmwareVersion":
                    return Instance.FirmwareVersion.ToString();
                default:
                    throw new ASCOM.ActionNotImplementedException();
            }
        }

        public void CommandBlind(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandString");
        }

        public void Dispose()
        {
            try
            {
                // Errors while disconnecting are swallowed so that the driver is still disposed.
                Instance.Disconnect();
            }
            catch { }
            Instance.Dispose();
        }

        #endregion

        #region FilterWheelControl Additional Methods

        public void SaveFilterNames(char wheelID, Dictionary<int, string> names)
        {
            string[] oldNames = Instance.Names;
            foreach (KeyValuePair<int, string> kvp in names)
            {
                // Names change only when wheelID matches the current wheel; the current wheel's
                // names, edited or not, are written back to it.
                if (kvp.Key < oldNames.Length && wheelID == Instance.WheelID)
                {
                    oldNames[kvp.Key] = kvp.Value;
                }
            }
            // The whole name array is written in one call, together with the driver's model and
            // current wheel ID, and this method blocks until that finishes.
            Instance.SetFilterNames(Instance.Model, Instance.WheelID, oldNames).Wait();
        }

        public void Home()
        {
            VerifyConnected();
            Instance.Home().Wait();
        }

        public void ResetNames()
        {
            // Default names are the wheel ID followed by the 1-based slot, so slot index 0 of a
            // wheel whose ID prints as A becomes "A1".
            string[] newNames = new string[Instance.NumberOfFilters];
            for (int i = 0; i < newNames.Length; i++)
            {
                newNames[i] = $"{Instance.WheelID}{(i + 1)}";
            }
            Instance.SetFilterNames(Instance.Model, Instance.WheelID, newNames).Wait();
        }

        public bool Connected
        {
            get
            {
                return Instance.Connected;
            }
            set
            {
                if (value)
                {
                    Instance.Connect();
                }
                else
                {
                    Instance.Disconnect();
                }
            }
        }

        public string Description
        {
            get
            {
                return "Northwind IFW driver";
            }
        }

        public string DriverInfo
        {
            get
            {
                // Only the major and minor parts are shown, with invariant culture, so assembly
                // version 1.2 gives "1.2".
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return ("Northwind IFW driver. Version: " + string.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor));
            }
        }

        public string DriverVersion
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
            }
        }

        public short InterfaceVersion
        {
            get
            {
                return 2;
            }
        }

        public string Name
        {
            get
            {
                return "Northwind IFW Driver";
            }
        }

        public int[] FocusOffsets
        {
            get
            {
                List<int> output = new List<int>();
                // One zero per name; reading Names first checks the connection.
                foreach (string name in Names)
                {
                    if (Instance.Connected)
                    {
                        output.Add(0);
                    }
                    else
                    {
                        output.Add(0);
                    }
                }
                return output.ToArray();
            }
        }

        public string[] Names
        {
            get
            {
                VerifyConnected();
                return Instance.Names;
            }
        }

        public short Position
        {
            get
            {
                VerifyConnected();
                if (Instance.IsHoming || Instance.IsMoving)
                {
                    return -1;
                }
                else
                {
                    // The driver counts filters from 1, so filter 4 is reported as 3.
                    return (short)(Instance.CurrentFilter - 1);
                }
            }
            set
            {
                VerifyConnected();
                // With 6 filters, values from 0 to 5 pass and the error gives the range as "0 to
                // 5".
                if (value < 0 | value > Instance.NumberOfFilters - 1)
                {
                    throw new InvalidValueException("Position", value.ToString(), "0 to " + (Instance.NumberOfFilters - 1).ToString());
                }
                // The move runs on a background task and the setter returns at once, so Position
                // reads -1 until the move ends.
                Task.Run(() => Instance.GoTo(value + 1));
            }
        }

        public Task GoTo(short Position)
        {
            // Returns the driver's own task, so the caller can await the move; no range or
            // connection check runs here.
            return Instance.GoTo(Position + 1);
        }

        #endregion
        #region IAlpaca Implementation

        public AlpacaConfiguredDevice Configuration { get; private set; }

        #endregion

        #region IFilterWheelExtensions

        public string WheelName
        {
            get
            {
                return $"Wheel-{Instance.WheelID}";
            }
        }

        public string WheelID
        {
            get
            {
                return Instance.WheelID.ToString();
            }
        }

        public string SerialNumber
        {
            get
            {
                return Instance.SerialNumber;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                // Shown with two decimal places, for example 1.5 as "1.50".
                return Instance.FirmwareVersion.ToString("0.00");
            }
        }

        public bool IsHomed
        {
            get
            {
                return Instance.IsHomed;
            }
        }

        public string GetErrorMessage()
        {
            // The text depends only on whether the wheel is homed.
            if (Instance.IsHomed)
            {
                return "No Error Message";
            }
            else
            {
                return "Not Homed";
            }
        }

        public List<string> WheelIDs
        {
            get
            {
                // A single entry, the driver's current wheel ID.
                return new List<string>() { this.WheelID };
            }
        }

        public void SaveWheelName(char wheelID, string name)
        {
            // Wheel names cannot be changed; they are always made as "Wheel-" plus the ID.
            return;
        }

        public string[] GetFilterNames(char wheelID)
        {
            // The wheel ID is ignored and the current wheel's names are returned.
            return this.Instance.Names;
        }

        public string GetWheelName(char wheelID)
        {
            return $"Wheel-{wheelID}";
        }

        private void VerifyConnected()
        {
            // Connected reads the driver, so this throws ASCOM's NotConnectedException until the
            // port has been opened.
            if (Instance == null || !Connected)
            {
                throw new ASCOM.NotConnectedException("Cannot access device if not connected");
            }
        }

        #endregion
    }
}
