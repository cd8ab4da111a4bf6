/*
 * Defines an empty Installer subclass that installation tools find by its RunInstaller(true)
 * attribute; it adds no custom install steps.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using ASCOM.Utilities;

namespace ASCOM.HSFW_ASCOM_Driver
{
    [RunInstaller(true)]
    internal class InstallerActions : Installer
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public InstallerActions()
		{
		}
    }
}
