/*
 * Extends the ASCOM IFilterWheelV2 interface with wheel-ID-based name management, homing, an
 * awaitable GoTo, error text and identity properties, so that callers can drive HSFW and IFW
 * devices through one type.
 */
using ASCOM.Common.DeviceInterfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FilterWheelManager
{
        public interface IFilterWheelExtensions : IFilterWheelV2
        {
            /// <summary>
            /// Keys are 0-based filter indexes mapped to new names.
            /// </summary>
            void SaveFilterNames(char wheelID, Dictionary<int, string> names);
            void SaveWheelName(char wheelID, string name);
            string[] GetFilterNames(char wheelID);
            string GetWheelName(char wheelID);
            void Home();
            /// <summary>
            /// Position is 0-based, like IFilterWheelV2.Position.
            /// </summary>
            Task GoTo(short Position);
            void ResetNames();
            string GetErrorMessage();
            List<string> WheelIDs { get; }
            string WheelName { get; }
            string WheelID { get; }
            string SerialNumber { get; }
            string FirmwareVersion { get; }
            bool IsHomed { get; }
        }
}
