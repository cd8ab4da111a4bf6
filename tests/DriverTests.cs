/*
 * Drives the HSFW driver class end to end against the simulated USB wheels. Each test plugs wheels
 * in through HSFW_WHEELS, picks one through a real SetupDialogForm, then checks the driver's
 * identity strings, connecting, positions, names, focus offsets and unimplemented members. The
 * choice and the settings travel through the Profile file and the static SharedResources handler,
 * so they outlive a test. Each test therefore sets its own wheels and choice first, and the
 * assembly attribute in ManagerTests keeps tests from running at once.
 */
using ASCOM;
using ASCOM.HSFW_ASCOM_Driver;
using ASCOM.Utilities;
using FilterWheelManager;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Driver = ASCOM.HSFW_ASCOM_Driver.FilterWheel;

public class DriverTests
{
    /// <summary>
    /// Plugs in the wheels, then makes the first one the driver's choice through the setup dialog.
    /// </summary>
    private static Driver Setup(string wheels, bool oneDirectionMoves, string button = "OK")
    {
        // Set before the dialog is made, since the dialog lists serial numbers when it is
        // constructed.
        Environment.SetEnvironmentVariable("HSFW_WHEELS", wheels);
        Driver driver = new Driver();
        using (SetupDialogForm form = new SetupDialogForm())
        {
            // Shown so that the buttons can be selected; PerformClick raises Click only on a
            // button that can be selected.
            form.Show();
            // The first plugged wheel is chosen: for "D1,D2" that is "D1".
            form.Controls.OfType<ComboBox>().Single().SelectedItem = wheels.Split(',')[0];
            form.Controls.OfType<CheckBox>().Single().Checked = oneDirectionMoves;
            form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }
        return driver;
    }

    [Fact]
    public void Identity()
    {
        Driver driver = new Driver();
        Assert.Equal("Jalrobex Local Server Driver for the HSFW. Version: 6.2", driver.DriverInfo);
        Assert.Equal(new object[] { "Jalrobex Local Server Driver for the HSFW", "6.2", (short)2, "HSFW Driver" },
            new object[] { driver.Description, driver.DriverVersion, driver.InterfaceVersion, driver.Name });
    }

    [Fact]
    public void ConnectClearsErrorsHomesOnceAndNeedsTheChosenWheel()
    {
        Driver driver = Setup("D1,D2", false);
        SharedResources.myHandler.myDevice.ErrorState = 4;
        driver.Connected = true;
        Assert.True(driver.Connected);
        Assert.Equal(0, SharedResources.myHandler.myDevice.ErrorState);
        Assert.True(SharedResources.myHandler.myDevice.IsHomed);
        driver.Position = 3;
        driver.Connected = false;
        Assert.False(driver.Connected);
        // Reconnecting keeps position 3. A second homing would have moved the wheel back to slot
        // 1, which reads as 0.
        driver.Connected = true;
        Assert.Equal(3, driver.Position);

        // D1 is unplugged. myDevice finds no attached wheel with the saved serial number, so it
        // keeps D1, and connecting reports it as not attached.
        Environment.SetEnvironmentVariable("HSFW_WHEELS", "D2");
        Assert.Equal("The specified device is not attached.", Assert.Throws<ApplicationException>(() => driver.Connected = true).Message);
    }

    [Fact]
    public void NamesAndFocusOffsetsFromTheProfile()
    {
        Driver driver = Setup("F1", false);
        // The sub key is serial number\wheel ID, and filter numbers count from 1, so
        // "FocusOffset2" is the second entry of FocusOffsets.
        new Profile().WriteValue("ASCOM.HSFW_ASCOM_Driver.FilterWheel", "FocusOffset2", "150", "F1\\A");
        Assert.Equal(new[] { "Filter 1", "Filter 2", "Filter 3", "Filter 4", "Filter 5" }, driver.Names);
        Assert.Equal(new[] { 0, 150, 0, 0, 0 }, driver.FocusOffsets);
    }

    [Fact]
    public void PositionIsZeroBasedAndChecked()
    {
        Driver driver = Setup("P1", false);
        // Driver positions count from 0, and the wheel's count from 1: 4 becomes slot 5. With 5
        // filters, only 0 to 4 are accepted.
        driver.Position = 4;
        Assert.Equal(5, SharedResources.myHandler.myDevice.CurrentPosition);
        Assert.Equal(4, driver.Position);
        Assert.Throws<InvalidValueException>(() => driver.Position = -1);
        Assert.Throws<InvalidValueException>(() => driver.Position = 5);
    }

    [Fact]
    public void OneDirectionMovesWrapPastTheLastSlot()
    {
        // Going from 3 back to 1 with one-direction moves still ends on 1. The test checks only
        // where the wheel stops, not which way it turned.
        Driver driver = Setup("P2", true);
        driver.Position = 3;
        driver.Position = 1;
        Assert.Equal(1, driver.Position);
    }

    [Fact]
    public void ActionAndCommandsAreNotImplemented()
    {
        Driver driver = Setup("E1", false);
        // Action refuses before any connection check, while the three commands first demand a
        // connection.
        Assert.Throws<ActionNotImplementedException>(() => driver.Action("Home", ""));
        Action[] commands = { () => driver.CommandBlind("", false), () => driver.CommandBool("", false), () => driver.CommandString("", false) };
        Assert.All(commands, c => Assert.Throws<NotConnectedException>(c));
        driver.Connected = true;
        Assert.All(commands, c => Assert.Throws<MethodNotImplementedException>(c));
    }

    [Fact]
    public void SetupSavesOnOKOnly()
    {
        // G1 is saved with one-direction moves off. Cancel must then keep both, although the
        // dialog had G2 and the check box set.
        Setup("G1,G2", false);
        Setup("G2,G1", true, "Cancel");
        Assert.Equal("G1", SharedResources.myHandler.myDevice.SerialNumber);
        Assert.False(SharedResources.OneDirectionMoves);
        Setup("G2,G1", true);
        Assert.Equal("G2", SharedResources.myHandler.myDevice.SerialNumber);
        // A new dialog opens showing the saved choice.
        using (SetupDialogForm form = new SetupDialogForm())
        {
            Assert.Equal("G2", form.Controls.OfType<ComboBox>().Single().SelectedItem);
            Assert.True(form.Controls.OfType<CheckBox>().Single().Checked);
        }
    }
}
