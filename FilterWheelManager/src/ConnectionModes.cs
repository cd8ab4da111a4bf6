/*
 * Lists the two ways a filter wheel can be connected.
 */
namespace FilterWheelManager
{
    public enum ConnectionModes
    {
        USB_HID,
        Serial
    }
}
