/*
 * Gives a device the Alpaca settings used to publish it.
 */
using ASCOM.Alpaca.Discovery;

namespace FilterWheelManager
{
    public interface IAlpacaDevice
    {
        AlpacaConfiguredDevice Configuration { get; }
    }
}
