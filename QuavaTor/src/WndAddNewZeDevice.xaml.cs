using System.Windows;
using EvroLor.Utils.SyncService;

namespace QuavaTor
{
    /// <summary>
    /// Asks for the connection data of a time-clock (finger reader): machine ID, address, port
    /// and name; the sync-service tab reads the fields after OK.
    /// </summary>
    public partial class WndAddNewZeDevice : Window
    {
        public WndAddNewZeDevice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fields start with the data of a known reader.
        /// </summary>
        public WndAddNewZeDevice(FingerReader reader)
            : this()
        {
            txtDeviceId.Text = reader.MachineId.ToString();
            txtDeviceIP.Text = reader.IPAddress;
            txtDevicePort.Text = reader.Port;
            txtDeviceName.Text = reader.Name;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
