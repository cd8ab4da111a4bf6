/*
 * Holds the one filter wheel collection that the process shares, which HSFW searches by serial
 * number, and lists the serial numbers of the wheels attached at the moment.
 */
using System.Collections.Generic;
using OptecHID_FilterWheelAPI;

namespace FilterWheelManager
{
    public static class HSFWManager
    {
        public static FilterWheels FilterWheels { get; } = new FilterWheels();

        public static List<string> SerialNumbers
        {
            get
            {
                // A new list is built on each read, so it reflects the wheels attached at that
                // moment.
                List<string> output = new List<string>();
                foreach (FilterWheel wheel in HSFWManager.FilterWheels.AttachedFilterWheels)
                {
                    output.Add(wheel.SerialNumber);
                }
                return output;
            }
        }
    }
}
