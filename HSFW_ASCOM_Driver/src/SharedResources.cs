using ASCOM.Utilities;

namespace ASCOM.HSFW_ASCOM_Driver
{
    /// <summary>
    /// What all driver instances share: the one wheel handler, and the settings kept in the
    /// Profile under the driver's ID.
    /// </summary>
    public static class SharedResources
    {
        public static HSFW_Handler myHandler { get; } = new HSFW_Handler();

        public static bool OneDirectionMoves
        {
            get { return bool.Parse(new Profile().GetValue(FilterWheel.s_csDriverID, "OneDirectionMoves", "", "False")); }
            set { new Profile().WriteValue(FilterWheel.s_csDriverID, "OneDirectionMoves", value.ToString(), ""); }
        }
    }
}
