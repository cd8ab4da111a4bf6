using ASCOM.Utilities;
using FilterWheelManager;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HidFilterWheel = OptecHID_FilterWheelAPI.FilterWheel;

namespace ASCOM.HSFW_ASCOM_Driver
{
    /// <summary>
    /// Finds the wheel that the driver talks to, and reads focus offsets from the Profile.
    /// </summary>
    public class HSFW_Handler
    {
        internal const string SerialNumberName = "SerialNumber";

        private HidFilterWheel device;

        /// <summary>
        /// The attached wheel whose serial number the setup dialog saved, else the wheel used so
        /// far, else the first attached wheel. An unplugged wheel is kept, so that connecting
        /// reports it as not attached.
        /// </summary>
        public HidFilterWheel myDevice
        {
            get
            {
                List<HidFilterWheel> attached = HSFWManager.FilterWheels.AttachedFilterWheels;
                string serialNumber = new Profile().GetValue(FilterWheel.s_csDriverID, SerialNumberName, "", "");
                device = attached.FirstOrDefault(o => o.SerialNumber == serialNumber) ?? device ?? attached.FirstOrDefault();
                return device;
            }
        }

        /// <summary>
        /// The offset kept in the Profile as "FocusOffset" + filter number under the sub key
        /// serial number\wheel ID; 0 where none is kept.
        /// </summary>
        public static int GetFocusOffset(string serialNumber, char wheelID, short filterNumber)
        {
            string offset = new Profile().GetValue(FilterWheel.s_csDriverID, "FocusOffset" + filterNumber, serialNumber + "\\" + wheelID, "0");
            return int.Parse(offset, CultureInfo.InvariantCulture);
        }
    }
}
