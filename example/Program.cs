using ASCOM.DeviceInterface;
using ASCOM.HSFW_ASCOM_Driver;
using FilterWheelManager;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Plays an ASCOM client for the driver (ascom &lt;position&gt; [setup]), or uses the manager
/// library on one wheel (USB_HID &lt;serial number&gt; &lt;position&gt;, Serial &lt;port&gt; &lt;position&gt;).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            if (args[0] == "ascom")
            {
                Ascom(short.Parse(args[1]), args.Length > 2 && args[2] == "setup");
            }
            else
            {
                Manager((ConnectionModes)Enum.Parse(typeof(ConnectionModes), args[0]), args[1], short.Parse(args[2]));
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.GetBaseException().Message);
            return 1;
        }
    }

    private static void Ascom(short position, bool setup)
    {
        // COM creates the class registered under the ProgID; here it is found in the driver assembly.
        Type type = typeof(SharedResources).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "ASCOM.HSFW_ASCOM_Driver.FilterWheel");
        IFilterWheelV2 driver = (IFilterWheelV2)Activator.CreateInstance(type);
        Console.WriteLine(type.GetCustomAttribute<ServedClassNameAttribute>().DisplayName + ": " + driver.Description);
        if (setup)
        {
            // No one clicks under Xvfb, so OK is pressed after two seconds, as a user would.
            Timer timer = new Timer { Interval = 2000 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Application.OpenForms[0].AcceptButton.PerformClick();
            };
            timer.Start();
            driver.SetupDialog();
        }
        driver.Connected = true;
        Console.WriteLine("Names: " + string.Join(", ", driver.Names));
        Console.WriteLine("FocusOffsets: " + string.Join(", ", driver.FocusOffsets));
        Console.WriteLine("Position: " + driver.Position);
        driver.Position = position;
        Console.WriteLine("Position: " + driver.Position);
        driver.Connected = false;
    }

    private static void Manager(ConnectionModes mode, string address, short position)
    {
        IFilterWheelExtensions wheel = mode == ConnectionModes.USB_HID ? (IFilterWheelExtensions)new HSFW(address) : new IFW(address);
        wheel.Connected = true;
        Console.WriteLine(wheel.WheelName + ": " + string.Join(", ", wheel.Names) + "; firmware " + wheel.FirmwareVersion);
        wheel.GoTo(position).Wait();
        Console.WriteLine("Position: " + wheel.Position);
        wheel.Connected = false;
    }
}
