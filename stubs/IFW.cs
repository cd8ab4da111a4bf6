// Stand-in for the serial wheel's driver: a simulated wheel on a serial port. Connect finds a wheel
// only on a port listed in the environment variable IFW_PORTS (comma-separated). Moves run in the
// background for a moment, as over a serial line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Optec.FilterWheels.IFW
{
    public class IFW : IDisposable
    {
        private readonly string port;
        private readonly Dictionary<char, string[]> names = new Dictionary<char, string[]>();

        public IFW(string port)
        {
            this.port = port;
        }

        public bool Connected { get; private set; }
        public string Model => "IFW";
        public char WheelID { get; set; } = 'A';
        public int NumberOfFilters => 5;
        public string SerialNumber => "IFW-" + port;
        public double FirmwareVersion => 1.1;
        public int CurrentFilter { get; private set; } = 1;
        public bool IsHomed { get; private set; }
        public bool IsHoming { get; private set; }
        public bool IsMoving { get; private set; }

        public string[] Names
        {
            get
            {
                if (!names.ContainsKey(WheelID))
                    names[WheelID] = Enumerable.Range(1, NumberOfFilters).Select(i => "Filter " + i).ToArray();
                return (string[])names[WheelID].Clone();
            }
        }

        public void Connect()
        {
            string ports = Environment.GetEnvironmentVariable("IFW_PORTS") ?? "";
            if (!ports.Split(',').Contains(port))
                throw new InvalidOperationException("No filter wheel answers on " + port);
            Connected = true;
        }

        public void Disconnect() => Connected = false;

        public void Dispose() => Connected = false;

        public async Task Home()
        {
            IsHoming = true;
            await Task.Delay(50);
            CurrentFilter = 1;
            IsHomed = true;
            IsHoming = false;
        }

        public async Task GoTo(int filter)
        {
            if (filter < 1 || filter > NumberOfFilters)
                throw new ArgumentOutOfRangeException(nameof(filter), "No filter " + filter + " on this wheel");
            IsMoving = true;
            await Task.Delay(50);
            CurrentFilter = filter;
            IsMoving = false;
        }

        public Task SetFilterNames(string model, char wheelID, string[] newNames)
        {
            names[wheelID] = (string[])newNames.Clone();
            return Task.CompletedTask;
        }
    }
}
