// Stand-in for the USB wheel's API: a simulated wheel for each serial number listed in the
// environment variable HSFW_WHEELS (comma-separated). The list is read on each ask, so changing it
// plugs wheels in or out; each serial number keeps one wheel object and its state. Moves and homing
// finish at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OptecHID_FilterWheelAPI
{
    public class FilterWheels
    {
        private static readonly Dictionary<string, FilterWheel> known = new Dictionary<string, FilterWheel>();

        internal static string[] Plugged()
        {
            return (Environment.GetEnvironmentVariable("HSFW_WHEELS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public List<FilterWheel> AttachedFilterWheels
        {
            get
            {
                lock (known)
                {
                    return Plugged().Select(s => known.TryGetValue(s, out FilterWheel w) ? w : known[s] = new FilterWheel(s)).ToList();
                }
            }
        }
    }

    public class FilterWheel
    {
        private readonly Dictionary<char, string[]> filterNames = new Dictionary<char, string[]>();
        private string[] wheelNames;

        internal FilterWheel(string serialNumber)
        {
            SerialNumber = serialNumber;
            RestoreDefaultNames();
        }

        public string SerialNumber { get; }
        public string FirmwareVersion => "1.0";
        public bool IsAttached => FilterWheels.Plugged().Contains(SerialNumber);
        /// <summary>The letter of the wheel in the housing; setting it puts in another wheel.</summary>
        public char WheelID { get; set; } = 'A';
        public short NumberOfFilters { get; set; } = 5;
        public short CurrentPosition { get; set; } = 1;
        public bool IsHomed { get; private set; }
        public bool IsHoming => false;
        public bool IsMoving => false;
        /// <summary>Nonzero after a fault; setting it simulates one.</summary>
        public int ErrorState { get; set; }

        public void HomeDevice()
        {
            CurrentPosition = 1;
            IsHomed = true;
        }

        public void ClearErrorState() => ErrorState = 0;

        public string GetErrorMessage(int errorState) => errorState == 0 ? "No error" : "Device error " + errorState;

        public string[] GetFilterNames(char wheelID)
        {
            if (!filterNames.ContainsKey(wheelID))
                filterNames[wheelID] = Enumerable.Range(1, NumberOfFilters).Select(i => "Filter " + i).ToArray();
            return (string[])filterNames[wheelID].Clone();
        }

        public void UpdateFilterName(char wheelID, short filterNumber, string name)
        {
            GetFilterNames(wheelID);
            filterNames[wheelID][filterNumber - 1] = name;
        }

        public string[] GetWheelNames() => (string[])wheelNames.Clone();

        public void UpdateWheelName(char wheelID, string name) => wheelNames[wheelID - 'A'] = name;

        public void RestoreDefaultNames()
        {
            filterNames.Clear();
            wheelNames = Enumerable.Range(0, 11).Select(i => "Wheel " + (char)('A' + i)).ToArray();
        }
    }
}
