/*
 * Tests the manager library's two wheel classes: HSFW over the simulated USB API and IFW over the
 * simulated serial driver. It also covers the manager's serial-number list and each class's Alpaca
 * configuration. Wheels are plugged in and out by setting HSFW_WHEELS and IFW_PORTS, which the
 * stubs read on each ask, so a test can unplug a wheel partway through. Because these variables,
 * like the Profile file, are process-wide, the assembly attribute below runs the tests one at a
 * time.
 */
using ASCOM;
using FilterWheelManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The simulated wheels are found through environment variables, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ManagerTests
{
    private static void Plug(string variable, string value) => Environment.SetEnvironmentVariable(variable, value);

    [Fact]
    public void SerialNumbersIsASnapshotOfPluggedWheels()
    {
        // The list is built at the call, so unplugging S1 afterwards leaves it as it was.
        Plug("HSFW_WHEELS", "S1,S2");
        List<string> serials = HSFWManager.SerialNumbers;
        Plug("HSFW_WHEELS", "S2");
        Assert.Equal(new[] { "S1", "S2" }, serials);
        Assert.Equal(new[] { "S2" }, HSFWManager.SerialNumbers);
    }

    [Fact]
    public async Task HsfwConnectsAndMoves()
    {
        Plug("HSFW_WHEELS", "B1");
        // Connecting to a serial number that is not plugged in fails with a message naming it.
        Assert.Contains("B9", Assert.ThrowsAny<Exception>(() => new HSFW("B9").Connected = true).Message);
        HSFW wheel = new HSFW("B1");
        wheel.Connected = true;
        Assert.True(wheel.Connected);
        wheel.Position = 4;
        Assert.Equal(4, wheel.Position);
        // Positions count from 0, so with 5 filters, 5 is refused.
        Assert.Throws<InvalidValueException>(() => wheel.Position = 5);
        await wheel.GoTo(1);
        Assert.Equal(1, wheel.Position);
        // A bad target faults the returned task rather than throwing at the call.
        await Assert.ThrowsAsync<InvalidValueException>(() => wheel.GoTo(-1));
        Assert.Equal(new[] { "Filter 1", "Filter 2", "Filter 3", "Filter 4", "Filter 5" }, wheel.Names);
        // Five zeros, one per filter, since the Profile keeps no offsets for B1.
        Assert.Equal(new int[5], wheel.FocusOffsets);
        Assert.Equal(new object[] { "Northwind HSFW Cross-Platform Driver", "Northwind HSFW Driver", "1.0.0", (short)2 },
            new object[] { wheel.Name, wheel.DriverInfo, wheel.DriverVersion, wheel.InterfaceVersion });
        Assert.Equal(wheel.Name, wheel.Description);
        wheel.Connected = false;
        Assert.False(wheel.Connected);
    }

    [Fact]
    public void HsfwUpkeep()
    {
        Plug("HSFW_WHEELS", "C1");
        HSFW wheel = new HSFW("C1");
        wheel.Connected = true;
        // Connecting through the manager does not home the wheel, unlike the driver, which homes
        // when it connects.
        Assert.False(wheel.IsHomed);
        wheel.Action("Home", "");
        Assert.True(wheel.IsHomed);
        wheel.Position = 2;
        wheel.Home();
        Assert.Equal(0, wheel.Position);
        Assert.Equal(new[] { "Wheel A", "A", "C1", "1.0" }, new[] { "WheelName", "WheelID", "SerialNumber", "FirmwareVersion" }.Select(a => wheel.Action(a, "")));
        // An unknown action gives NotImplementedException here, but ActionNotImplementedException
        // from IFW.
        Assert.Throws<NotImplementedException>(() => wheel.Action("Spin", ""));

        // Keys are slot indexes from 0: key 1 names the second filter, and key 7 lies past the
        // fifth slot and is skipped without an error.
        wheel.SaveFilterNames('B', new Dictionary<int, string> { { 1, "Red" }, { 7, "Past the last" } });
        wheel.SaveWheelName('B', "Colour");
        Assert.Equal(new[] { "Filter 1", "Red" }, wheel.GetFilterNames('B').Take(2));
        // Names follows the wheel now in the housing, A, so names saved for B don't show.
        Assert.Equal("Filter 2", wheel.Names[1]);
        Assert.Equal("Colour", wheel.GetWheelName('B'));
        // Setting the device's WheelID simulates putting in wheel B, and the wrapper's WheelName
        // and WheelID follow it.
        HSFWManager.FilterWheels.AttachedFilterWheels[0].WheelID = 'B';
        Assert.Equal(new[] { "Colour", "B" }, new[] { wheel.WheelName, wheel.WheelID });
        wheel.ResetNames();
        Assert.Equal(new[] { "Wheel B", "Filter 2" }, new[] { wheel.WheelName, wheel.Names[1] });
        // 11 IDs, matching the stub's 11 wheel names, A to K.
        Assert.Equal(11, wheel.WheelIDs.Count);

        HSFWManager.FilterWheels.AttachedFilterWheels[0].ErrorState = 3;
        Assert.Equal("Device error 3", wheel.GetErrorMessage());
        // Reading Position clears the fault, as the next message shows.
        Assert.Equal(0, wheel.Position);
        Assert.Equal("No error", wheel.GetErrorMessage());

        Plug("HSFW_WHEELS", "");
        // Unplugging turns Connected false without a call, and further reads fail.
        Assert.False(wheel.Connected);
        Assert.Contains("no longer attached", Assert.ThrowsAny<Exception>(() => wheel.Names).Message);
    }

    [Fact]
    public async Task IfwOnASerialPort()
    {
        Plug("IFW_PORTS", "COM3");
        Assert.ThrowsAny<Exception>(() => new IFW("COM9").Connected = true);
        IFW wheel = new IFW("COM3");
        // Every member tested here needs a connection first.
        Assert.Throws<NotConnectedException>(() => wheel.Names);
        Assert.Throws<NotConnectedException>(() => wheel.FocusOffsets);
        Assert.Throws<NotConnectedException>(() => wheel.Position = 1);
        Assert.Throws<NotConnectedException>(() => wheel.Home());
        wheel.Connected = true;
        Assert.True(wheel.Connected);
        // Until the wheel is homed, IFW reports "Not Homed" as its error message.
        Assert.Equal("Not Homed", wheel.GetErrorMessage());
        wheel.Home();
        Assert.Equal("No Error Message", wheel.GetErrorMessage());

        wheel.Position = 3;
        // The move runs in the background, so Position is polled for up to 5 seconds until it
        // reads 3.
        Assert.True(SpinWait.SpinUntil(() => wheel.Position == 3, 5000));
        Assert.Throws<InvalidValueException>(() => wheel.Position = 5);
        await wheel.GoTo(1);
        Assert.Equal(1, wheel.Position);
        Assert.Equal(new int[5], wheel.FocusOffsets);

        wheel.SaveFilterNames('A', new Dictionary<int, string> { { 0, "Red" }, { 9, "Past the last" } });
        wheel.SaveFilterNames('B', new Dictionary<int, string> { { 1, "Blue" } });
        // Key 0 names the first slot and key 9 is skipped. Names saved for B stay apart from A's.
        Assert.Equal(new[] { "Red", "Filter 2" }, wheel.Names.Take(2));
        wheel.Instance.WheelID = 'B';
        // B's first name is still the default, since key 1 named its second slot.
        Assert.Equal("Filter 1", wheel.Names[0]);
        wheel.Instance.WheelID = 'A';
        wheel.ResetNames();
        // ResetNames gives defaults of wheel ID plus slot number, not the stub's "Filter n".
        Assert.Equal(new[] { "A1", "A2", "A3", "A4", "A5" }, wheel.Names);
        Assert.Equal(new[] { "Wheel-A", "A", "IFW-COM3" }, new[] { "WheelName", "WheelID", "SerialNumber" }.Select(a => wheel.Action(a, "")));
        // The firmware number is shown with two decimals: 1.1 reads "1.10".
        Assert.Equal("1.10", wheel.FirmwareVersion);
        Assert.Throws<ActionNotImplementedException>(() => wheel.Action("Spin", ""));
        // IFW lists only the wheel ID now set, not every letter.
        Assert.Equal(new[] { "A" }, wheel.WheelIDs);

        wheel.Connected = false;
        Assert.False(wheel.Connected);
        wheel.Connected = true;
        // Dispose disconnects a connected wheel.
        wheel.Dispose();
        Assert.False(wheel.Connected);
    }

    [Fact]
    public void AlpacaDevicesReportTheirConfiguration()
    {
        // Each class also takes a device number, a unique ID and an address: "none" for the USB
        // wheel, a port for the serial one.
        IAlpacaDevice[] devices = { new HSFW(1, "uuid-1", "none"), new IFW(2, "uuid-2", "COM1") };
        Assert.Equal(new[] { "1 uuid-1", "2 uuid-2" }, devices.Select(d => d.Configuration.DeviceNumber + " " + d.Configuration.UniqueID));
    }
}
