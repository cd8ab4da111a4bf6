/*
 * Presents one filter wheel from the shared HSFWManager collection, found by its serial number, as
 * an ASCOM IFilterWheelV2 and Alpaca device with extra wheel and filter-name operations. The wheel
 * is looked up when the object is built, and again whenever Connected is set while it is missing
 * or detached. Most members first call VerifyWheel, which throws if there is no usable wheel and
 * clears any device error. Callers use 0-based positions and the device uses 1-based ones, and -1
 * is reported while the wheel moves or homes. The custom actions make the same device calls as the
 * matching extension properties.
 */
using ASCOM;
using OptecHID_FilterWheelAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FilterWheelManager
{
    public class HSFW : IFilterWheelExtensions, IAlpacaDevice
    {
        #region Properties

        /// <summary>
        /// Reads of _wheel go through the Wheel property under this lock, while the constructors
        /// and the Connected setter assign _wheel directly.
        /// </summary>
        private readonly object lockObj = new object();
        private FilterWheel _wheel;
        private FilterWheel Wheel { get { lock (lockObj) return _wheel; } }
        /// <summary>
        /// Serial number used to match the wheel, kept so that Connected can find the wheel again
        /// after it was missing or detached.
        /// </summary>
        private string SetSerialNumber { get; }

        #endregion Properties

        #region Instance Control

        /// <summary>
        /// Builds the Alpaca configuration from Name and the given ID and UUID, then takes the
        /// first attached wheel whose serial matches; if none matches, _wheel stays null and
        /// checked members throw until Connected is set.
        /// </summary>
        public HSFW(int DeviceID, string UUID, string SerialNumber)
        {
            Configuration = new ASCOM.Alpaca.Discovery.AlpacaConfiguredDevice(Name, "FilterWheel", DeviceID, UUID);
            SetSerialNumber = SerialNumber;
            if (HSFWManager.FilterWheels.AttachedFilterWheels.Any(o => o.SerialNumber == SerialNumber))
            {
                _wheel = HSFWManager.FilterWheels.AttachedFilterWheels.First(o => o.SerialNumber == SerialNumber);
            }
        }

        /// <summary>
        /// Does the same lookup without Alpaca data, so Configuration stays null for objects built
        /// this way.
        /// </summary>
        public HSFW(string serialNumber)
        {
            SetSerialNumber = serialNumber;
            if (HSFWManager.FilterWheels.AttachedFilterWheels.Any(o => o.SerialNumber == SetSerialNumber))
            {
                _wheel = HSFWManager.FilterWheels.AttachedFilterWheels.First(o => o.SerialNumber == SetSerialNumber);
            }
        }

        #endregion

        #region IFilterWheelV2 Implementation

        /// <summary>
        /// Gives one zero per filter name, so the length follows Names and reading it runs the same
        /// wheel checks.
        /// </summary>
        public int[] FocusOffsets
        {
            get
            {
                List<int> output = new List<int>();
                foreach (string name in this.Names)
                {
                    output.Add(0);
                }
                return output.ToArray();
            }
        }

        public string[] Names {
            get
            {
                VerifyWheel();
                // Returns the names stored for the wheel ID that the device currently reports.
                return Wheel.GetFilterNames(Wheel.WheelID);
            }
        }

        public short Position
        {
            get
            {
                VerifyWheel();
                // -1 tells callers that no settled position exists yet.
                if (Wheel.IsHoming || Wheel.IsMoving){
                    return -1;
                }
                else
                {
                    // Device slot 3 is reported as 2.
                    return (short)(Wheel.CurrentPosition - 1);
                }
            }
            set
            {
                VerifyWheel();
                // Allows 0 to NumberOfFilters - 1; with 5 filters, 4 moves to device slot 5 and 5
                // throws.
                if (value < 0 || value >= Wheel.NumberOfFilters)
                {
                    throw new InvalidValueException(string.Format("A Value of {0} is out of range for the current wheel.", value));
                }
                Wheel.CurrentPosition = (short)(value + 1);
            }
        }

        #endregion

        #region IAscomDevice Implementation

        private bool ConnectedCache { get; set; }

        public bool Connected
        {
            get {
                // True only while the wheel is attached and the last value set was true.
                return (Wheel?.IsAttached ?? false) && ConnectedCache;
            }
            set
            {
                // The wheel is looked up again even when false is being set, so any set throws if
                // that serial number is not attached.
                if (Wheel == null || !Wheel.IsAttached)
                {
                    if (HSFWManager.FilterWheels.AttachedFilterWheels.Any(o => o.SerialNumber == SetSerialNumber))
                        _wheel = HSFWManager.FilterWheels.AttachedFilterWheels.First(o => o.SerialNumber == SetSerialNumber);
                    else
                        throw new Exception("Could not find serial number " + SetSerialNumber + " in attached Wheels");
                }
                // Every set clears the device error state before the flag is stored.
                Wheel.ClearErrorState();
                ConnectedCache = value;
            }
        }

        public string Description
        {
            get { return "Northwind HSFW Cross-Platform Driver"; }
        }

        public string DriverInfo
        {
            get { return "Northwind HSFW Driver"; }
        }

        public string DriverVersion
        {
            get { return "1.0.0"; }
        }

        public short InterfaceVersion
        {
            get { return 2; }
        }

        public string Name
        {
            get
            {
                return "Northwind HSFW Cross-Platform Driver";
            }
        }

        public IList<string> SupportedActions
        {
            get
            {
                return new List<string>() { "Home", "WheelName", "WheelID", "SerialNumber", "FirmwareVersion" };
            }
        }

        public string Action(string ActionName, string ActionParameters)
        {
            switch (ActionName)
            {
                case "Home":
                    VerifyWheel();
                    Wheel.HomeDevice();
                    return string.Empty;
                case "WheelName":
                    VerifyWheel();
                    // Wheel IDs are letters; subtracting 'A' turns 'A' into 0 and 'C' into 2
                    // as indexes into the wheel name list.
                    return Wheel.GetWheelNames()[Wheel.WheelID - 'A'];
                case "WheelID":
                    VerifyWheel();
                    return Wheel.WheelID.ToString();
                case "SerialNumber":
                    VerifyWheel();
                    return Wheel.SerialNumber.ToString();
                case "FirmwareVersion":
                    VerifyWheel();
                    return Wheel.FirmwareVersion.ToString();
                default:
                    // Any action name that SupportedActions does not list ends up here.
                    throw new NotImplementedException();
            }
        }

        public void CommandBlind(string Command, bool Raw = false)
        {
            throw new NotImplementedException();
        }

        public bool CommandBool(string Command, bool Raw = false)
        {
            throw new NotImplementedException();
        }

        public string CommandString(string Command, bool Raw = false)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
        #endregion
        #region IAlpaca Implementation

        public ASCOM.Alpaca.Discovery.AlpacaConfiguredDevice Configuration { get; private set; }

        #endregion
        #region FilterWheelControl Additional Methods

        /// <summary>
        /// Shared guard for device calls: it throws on a missing or detached wheel and clears a
        /// nonzero error state, so the call that follows starts without an error left over.
        /// </summary>
        private void VerifyWheel()
        {
            if (Wheel == null)
            {
                throw new Exception("An available High Speed Filter Wheel has not been selected.");
            }
            if (!Wheel.IsAttached)
            {
                throw new Exception("The selected High Speed Filter Wheel is no longer attached.");
            }
            if (Wheel.ErrorState != 0)
            {
                Wheel.ClearErrorState();
            }
        }

        /// <summary>
        /// Keys are 0-based filter indexes, and a name is written only if it differs from the
        /// stored one, to the 1-based slot; key 0 with a new name updates slot 1. Keys at or above
        /// NumberOfFilters are ignored.
        /// </summary>
        public void SaveFilterNames(char wheelID, Dictionary<int, string> names)
        {
            string[] oldNames = Wheel.GetFilterNames(wheelID);
            foreach (KeyValuePair<int, string> kvp in names)
            {

                if (kvp.Key < Wheel.NumberOfFilters && oldNames[kvp.Key] != kvp.Value)
                {
                    Wheel.UpdateFilterName(wheelID, (short)(kvp.Key + 1), kvp.Value);
                }
            }
        }

        public void Home()
        {
            VerifyWheel();
            Wheel.HomeDevice();
        }

        public void ResetNames()
        {
            VerifyWheel();
            Wheel.RestoreDefaultNames();
        }

        /// <summary>
        /// Passes the current error code to the device's own lookup to get its text.
        /// </summary>
        public string GetErrorMessage()
        {
            return Wheel.GetErrorMessage(Wheel.ErrorState);
        }

        public List<string> WheelIDs
        {
            get
            {
                // A fixed list of 11 IDs, A through K, whatever the device reports.
                return new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K" };
            }
        }
        public void SaveWheelName(char wheelID, string name)
        {
            Wheel.UpdateWheelName(wheelID, name);
        }

        public string[] GetFilterNames(char wheelID)
        {
            return Wheel.GetFilterNames(wheelID);
        }

        public string GetWheelName(char wheelID)
        {
            // 'B' minus 'A' is 1, which selects the second wheel name.
            return Wheel.GetWheelNames()[wheelID - 'A'];
        }

        public Task GoTo(short Position)
        {
            // Runs the Position setter on the thread pool, so range and wheel errors show up as a
            // faulted task and are not thrown by this call.
            return Task.Run(() => this.Position = Position);
        }

        public string WheelName
        {
            get
            {
                VerifyWheel();
                // Same letter-to-index step as in GetWheelName, using the wheel's own ID.
                return Wheel.GetWheelNames()[Wheel.WheelID - 'A'];
            }
        }

        public string WheelID
        {
            get
            {
                VerifyWheel();
                return Wheel.WheelID.ToString();
            }
        }

        public string SerialNumber
        {
            get
            {
                VerifyWheel();
                return Wheel.SerialNumber.ToString();
            }
        }

        public string FirmwareVersion
        {
            get
            {
                VerifyWheel();
                return Wheel.FirmwareVersion.ToString();
            }
        }

        public bool IsHomed
        {
            get
            {
                VerifyWheel();
                return Wheel.IsHomed;
            }
        }
        #endregion
    }
}
