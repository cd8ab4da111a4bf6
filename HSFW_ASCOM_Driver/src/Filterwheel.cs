/*
 * Maps the ASCOM IFilterWheelV2 contract onto the single device object held in
 * SharedResources.myHandler.myDevice. Positions seen by clients are zero-based while the device's
 * slots are one-based, so reads subtract 1 and writes add 1. Connecting needs the device to be
 * attached; it clears any error state and homes the wheel first. Two flags hold per-instance
 * state: connected, and _1DMoveCommand, which makes Position read -1 during a stepwise
 * one-direction move. Action and the Command methods are not implemented.
 */
using ASCOM;
using ASCOM.DeviceInterface;
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Windows.Forms;

namespace ASCOM.HSFW_ASCOM_Driver
{
    //
    // Your driver's DeviceID is ASCOM.HSFW_ASCOM_Driver.FilterWheel
    //
    // The Guid attribute sets the CLSID for ASCOM.HSFW_ASCOM_Driver.FilterWheel
    // The ClassInterface/None attribute prevents an empty interface called
    // _Filterwheel from being created and used as the [default] interface
    //

    /// <summary>
    /// ASCOM FilterWheel Driver for HSFW_ASCOM_Driver.
    /// </summary>
    [Guid("8efbd2ff-5dea-4e04-9d82-2cd2846e48f4")]
    [ProgId("ASCOM.HSFW_ASCOM_Driver.FilterWheel")]
    [ServedClassName("HSFW ASCOM Driver")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class FilterWheel : ReferenceCountedObjectBase, IFilterWheelV2
    {
        /// <summary>
        /// ASCOM DeviceID (COM ProgID) for this driver.
        /// The DeviceID is used by ASCOM applications to load the driver at runtime.
        /// </summary>
        internal static string s_csDriverID;

        /// <summary>
        /// Use this variable to hold your devices connectedstate
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// True only while the one-direction loop in the Position setter runs, so the getter
        /// reports -1 between single-slot steps too; the finally block resets it even when a step
        /// throws.
        /// </summary>
        private bool _1DMoveCommand = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterWheel"/> class.
        /// Must be public for COM registration.
        /// </summary>
        public FilterWheel()
        {
            // Static field, so each new instance overwrites it; GenerateProgIdForType returns the
            // ProgId attribute value when one is present.
            s_csDriverID = Marshal.GenerateProgIdForType(this.GetType());
            
            connected = false;
        }

        //
        // PUBLIC COM INTERFACE IFilterWheelV2 IMPLEMENTATION
        //

        #region Common properties and methods.

        /// <summary>
        /// Displays the Setup Dialog form.
        /// THIS IS THE ONLY PLACE WHERE SHOWING USER INTERFACE IS ALLOWED!
        /// </summary>
		public void SetupDialog()
        {
            using (SetupDialogForm F = new SetupDialogForm())
            {
                F.ShowDialog();
            }
        }

        public System.Collections.ArrayList SupportedActions
        {
            get
            {
                // A new empty list on every call: no named actions are supported, which matches
                // Action always throwing.
                return new ArrayList();
            }
        }

        public string Action(string actionName, string actionParameters)
        {
            throw new ActionNotImplementedException("Action " + actionName + " is not implemented by this driver");
        }

        public void CommandBlind(string command, bool raw)
        {
            // The connection check runs first, so a disconnected caller gets NotConnectedException
            // instead of MethodNotImplementedException.
            CheckConnected("CommandBlind");

            throw new ASCOM.MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            CheckConnected("CommandBool");

            throw new ASCOM.MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            CheckConnected("CommandString");

            throw new ASCOM.MethodNotImplementedException("CommandString");
        }

        /// <summary>
        /// Only clears the connected flag; the shared device object is left as it is.
        /// </summary>
        public void Dispose()
        {
            connected = false;
        }
        #endregion

        #region IFilterWheel Implementation

        public bool Connected
        {
            get { return connected; }
            set
            {
                // Disconnecting makes no device call; only this instance's flag changes.
                if (value == false)
                {
                    connected = false;
                }
                else
                {
                    if (SharedResources.myHandler.myDevice.IsAttached)
                    {

                        // A non-zero error state is cleared before homing, and the wheel is homed
                        // before connected becomes true, so a failing device call leaves the
                        // driver disconnected.
                        if (SharedResources.myHandler.myDevice.ErrorState != 0)
                        {
                            SharedResources.myHandler.myDevice.ClearErrorState();
                        }

                        if (!SharedResources.myHandler.myDevice.IsHomed)
                        {
                            SharedResources.myHandler.myDevice.HomeDevice();
                        }
                        connected = true;
                        return;
                    }
                    else
                    {
                        // connected stays false when the device is not attached.
                        throw new System.ApplicationException("The specified device is not attached.");
                    }
                }
            }
        }

        public string Description
        {
            get { return "Jalrobex Local Server Driver for the HSFW"; }
        }

        public string DriverInfo
        {
            
            get 
            {
                Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return "Jalrobex Local Server Driver for the HSFW. Version: " + String.Format(CultureInfo.InvariantCulture, "{0}.{1}", v.Major, v.Minor);
            }
        }

        public string DriverVersion
        {
            get 
            {
                Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", v.Major, v.Minor);
            }
        }

        public short InterfaceVersion
        {
            // Always 2, the IFilterWheelV2 interface version.
            get { return Convert.ToInt16("2"); }
        }

        public string Name
        {
            get {
                return "HSFW Driver";
            }
        }

        public int[] FocusOffsets
        {
            get 
            {
                // The array length is the number of filter names for the current WheelID; the loop
                // bound calls GetFilterNames again on every pass.
                int[] myFocusOffsetList = new int[SharedResources.myHandler.myDevice.GetFilterNames(SharedResources.myHandler.myDevice.WheelID).Length];
                for (int i = 0; i < SharedResources.myHandler.myDevice.GetFilterNames(SharedResources.myHandler.myDevice.WheelID).Length; i++)
                {
                    // Offsets are looked up by serial number, wheel ID and one-based slot, so
                    // array index 0 holds the offset for slot 1.
                    myFocusOffsetList[i] = 
                        HSFW_Handler.GetFocusOffset(SharedResources.myHandler.myDevice.SerialNumber,
                        SharedResources.myHandler.myDevice.WheelID, (short)(i + 1));
                }

                return myFocusOffsetList;
            }
        }

        public string[] Names
        {
            get 
            {
                return SharedResources.myHandler.myDevice.GetFilterNames(SharedResources.myHandler.myDevice.WheelID);
            }
        }

        public short Position
        {
            get 
            {
                // -1 is the ASCOM value for a wheel in motion, reported while the device moves or
                // a one-direction sequence is under way.
                if (SharedResources.myHandler.myDevice.IsMoving || _1DMoveCommand == true)
                {
                    return -1;
                }
                // Converts the device's one-based slot to zero-based: slot 3 reads as Position 2.
                return (short)(SharedResources.myHandler.myDevice.CurrentPosition - 1); 
            }
            set
            {
                // Rejects any value below 0: for -1, -1 - 1 = -2 < -1 throws, while 0 gives -1 and
                // passes.
                if (value - 1 < -1)
                {
                    throw new InvalidValueException("Position", "Cannot move to negative position","");
                }
                // With 5 filters, value 4 maps to slot 5 and passes, while value 5 maps to slot 6
                // and throws.
                if ((short)(value + 1) > SharedResources.myHandler.myDevice.NumberOfFilters)
                {
                    throw new InvalidValueException("Position", "Cannot move to position outside of wheels range", "");
                }
                
                //This is a time expensive way to do things but will guarnatee we come to wherever we need to 
                //go if wheel is 1 directional.
                if (SharedResources.OneDirectionMoves == true)
                {
                    try {
                    // Steps one slot at a time toward slot value+1, wrapping from NumberOfFilters
                    // back to 1. With 5 filters, at slot 4 with target Position 1 (slot 2), the
                    // path is 4, 5, 1, 2. The loop ends only when CurrentPosition reads back the
                    // target slot.
                    while (SharedResources.myHandler.myDevice.CurrentPosition != value + 1)
                        {
                            _1DMoveCommand = true;
                            if (SharedResources.myHandler.myDevice.CurrentPosition == 
                                SharedResources.myHandler.myDevice.NumberOfFilters)
                            {
                                SharedResources.myHandler.myDevice.CurrentPosition = 1;
                            }
                            else
                            {
                                SharedResources.myHandler.myDevice.CurrentPosition =
                                    (short)(SharedResources.myHandler.myDevice.CurrentPosition + 1);
                            }
                        }   
                    } 
                    catch
                    {
                        // The exception is rethrown unchanged; the finally block below still
                        // clears the move flag.
                        throw;
                    }
                    finally
                    {
                        _1DMoveCommand = false;
                    }
                }
                //normal way to do things
                else
                {
                    _1DMoveCommand = false;
                    // Two-way wheels get a single assignment of the one-based target slot.
                    SharedResources.myHandler.myDevice.CurrentPosition = (short)(value + 1);
                }

            }
        }

        #endregion

        #region Private properties and methods

        private bool IsConnected
        {
            get { return this.connected; }
        }

        /// <summary>
        /// Use this function to throw an exception if we aren't connected to the hardware
        /// </summary>
        /// <param name="message"></param>
        private void CheckConnected(string message)
        {
            // Tests only this instance's flag, not whether the device is still attached.
            if (!IsConnected)
            {
                throw new NotConnectedException(message);
            }
        }

        #endregion
    }
}
