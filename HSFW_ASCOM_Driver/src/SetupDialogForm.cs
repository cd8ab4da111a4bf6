/*
 * Builds the driver's setup window in code: a drop-down of the serial numbers the manager reports
 * and a one-direction check box, both filled from the current choice when the window is made. OK
 * writes a selected serial number to the Profile, where HSFW_Handler.myDevice reads it on its next
 * get, and stores the check box through SharedResources. Cancel and Escape only close.
 */
using ASCOM.Utilities;
using FilterWheelManager;
using System.Drawing;
using System.Windows.Forms;

namespace ASCOM.HSFW_ASCOM_Driver
{
    /// <summary>
    /// Chooses the wheel by serial number, and whether it moves in one direction only. It opens
    /// showing the current choice; OK saves both to the Profile, Cancel changes nothing.
    /// </summary>
    public class SetupDialogForm : Form
    {
        private readonly ComboBox serialNumbers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 200 };
        private readonly CheckBox oneDirectionMoves = new CheckBox { Text = "One-direction moves", Location = new Point(12, 44), Width = 200 };

        public SetupDialogForm()
        {
            Text = "HSFW ASCOM Driver Setup";
            ClientSize = new Size(224, 112);
            serialNumbers.Items.AddRange(HSFWManager.SerialNumbers.ToArray());
            // Reading myDevice also keeps its fallback wheel in the handler. A null, or a serial
            // number not among the items, leaves the box with nothing selected.
            serialNumbers.SelectedItem = SharedResources.myHandler.myDevice?.SerialNumber;
            oneDirectionMoves.Checked = SharedResources.OneDirectionMoves;
            Button ok = new Button { Text = "OK", Location = new Point(56, 76) };
            Button cancel = new Button { Text = "Cancel", Location = new Point(137, 76) };
            ok.Click += (sender, e) =>
            {
                // With nothing selected, for example when no wheel is plugged in, the saved serial
                // number stays as it was.
                if (serialNumbers.SelectedItem != null)
                {
                    new Profile().WriteValue(FilterWheel.s_csDriverID, HSFW_Handler.SerialNumberName, (string)serialNumbers.SelectedItem, "");
                }
                SharedResources.OneDirectionMoves = oneDirectionMoves.Checked;
                Close();
            };
            cancel.Click += (sender, e) => Close();
            // Enter presses OK and Escape presses Cancel; the example program presses AcceptButton
            // to answer the dialog unattended.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { serialNumbers, oneDirectionMoves, ok, cancel });
        }
    }
}
