/*
 * Drives the window: Scan lists USB boards on a worker thread, and selecting one re-enumerates,
 * stores that board in selectedDevice and enables the two action buttons. Send and Receive each
 * open their own native connection to that board, write a 64-byte command, close and release it. The
 * combo box choice is encoded as 0x01 for 100 and 0x02 for 1000, and Receive decodes the board's
 * reply byte back the same way.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace new_rec_Send_Gui
{
    public partial class MainWindow : Window
    {
        private CommunicationWrapper commWrapper;    
        /// <summary>
        /// Default struct until a valid list entry is chosen; Send and Receive build their
        /// connection string from it and only become clickable once it is set.
        /// </summary>
        private UsbDevieInfo selectedDevice;

        public MainWindow()
        {
            InitializeComponent();
            
            // Appends the executing assembly's four-part version to the title set in XAML.
            Title += $" v{System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}";
        }

        private async void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            await Task.Run(() => //technically not needed but nice to have for responsiveness
            {
                // Fixed 30-entry buffer, the same size DevicesListBox_SelectionChanged uses, so
                // list indexes stay inside it.
                var devices = new UsbDevieInfo[30];
                int nDevices = 0;
                var returnedStatus = CommunicationWrapper.GetAllUsbDevices(devices, ref nDevices);

                // Controls may only be touched on the UI thread, so the results are applied
                // through Dispatcher.Invoke.
                Dispatcher.Invoke(() =>
                {
                    DevicesListBox.Items.Clear();
                    if (returnedStatus == CNXNAPI_STATUS.CNXNAPI_NO_ERROR && nDevices > 0)
                    {
                        foreach (var device in devices.Take(nDevices))
                        {
                            // Entries still equal to the all-default struct are skipped rather
                            // than shown as empty names.
                            if (!device.Equals(default(UsbDevieInfo)))
                            {
                                DevicesListBox.Items.Add(device.deviceName);
                            }
                        }
                        OutputTextBox.Text = $"Found {nDevices} device(s).";
                    }
                    else
                    {
                        OutputTextBox.Text = "No USB devices found or error occurred.";
                    }
                });
            });
        }

        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list during a scan raises this event with index -1, which this guard
            // ignores; the upper bound keeps the index inside the 30-entry buffer.
            if (DevicesListBox.SelectedIndex >= 0 && DevicesListBox.SelectedIndex < 30)
            {
                var devices = new UsbDevieInfo[30];
                int nDevices = 0;
                // Enumerates again instead of keeping the scan's array, so the list index picks
                // the right board only if the boards come back in the same order.
                CommunicationWrapper.GetAllUsbDevices(devices, ref nDevices);

                selectedDevice = devices[DevicesListBox.SelectedIndex];
                if (!selectedDevice.Equals(default(UsbDevieInfo)))
                {
                    // X4 gives four hex digits, e.g. a VID of 1027 shows as 0403.
                    DeviceInfoTextBlock.Text = $"{selectedDevice.deviceName} (VID: {selectedDevice.v_id:X4}, PID: {selectedDevice.p_id:X4}, Port: {selectedDevice.port})";

                    SendButton.IsEnabled = true;
                    ReceiveButton.IsEnabled = true;
                }
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (commWrapper == null)
            {
                commWrapper = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            }

            var instance = CommunicationWrapper.mlcommunication_createInstance(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            // Unlike the X4 display, these fields use default formatting, so e.g. port 3, VID 1027
            // and PID 24577 give "3,1027,24577".
            var connectionString = $"{selectedDevice.port},{selectedDevice.v_id},{selectedDevice.p_id}";
            var status = CommunicationWrapper.mlcommunication_openConnection(instance, connectionString);

            if (status != CNXNAPI_STATUS.CNXNAPI_NO_ERROR)
            {
                OutputTextBox.Text = $"Failed to open connection. Status: {status}";
                CommunicationWrapper.mlcommunication_destroyInstance(instance);
                return;
            }

            // New arrays are zero-filled, so only bytes 0 to 3 carry the command and the rest of
            // the 64 bytes go out as zeros.
            byte[] sendBuffer = new byte[64];
            sendBuffer[0] = 0xFE;
            sendBuffer[1] = 0x00;
            sendBuffer[2] = 0x00;
            // A null selection makes the ?. chain null, which is not "1000", so it also sends
            // 0x01.
            sendBuffer[3] = (ValueComboBox.SelectedItem as ComboBoxItem)?.Content.ToString() == "1000" ? (byte)0x02 : (byte)0x01; //1000 is 2, 100 is 1, we check for 1000, if not it's default which is 100

            var sendStatus = CommunicationWrapper.mlcommunication_send(instance, sendBuffer, sendBuffer.Length, 1000);

            if (sendStatus != CNXNAPI_STATUS.CNXNAPI_NO_ERROR)
            {
                OutputTextBox.Text = $"Send buffer failed. Status: {sendStatus}";
            }
            else
            {
                OutputTextBox.Text = "Send buffer successful.";
            }

            // Reached on both send outcomes, so the connection is closed and the instance released
            // whether or not the send succeeded.
            CommunicationWrapper.mlcommunication_closeConnection(instance);
            CommunicationWrapper.mlcommunication_destroyInstance(instance);
        }

        private void ReceiveButton_Click(object sender, RoutedEventArgs e)
        {
            if (commWrapper == null)
            {
                commWrapper = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            }

            var instance = CommunicationWrapper.mlcommunication_createInstance(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            var connectionString = $"{selectedDevice.port},{selectedDevice.v_id},{selectedDevice.p_id}";
            var status = CommunicationWrapper.mlcommunication_openConnection(instance, connectionString);

            if (status != CNXNAPI_STATUS.CNXNAPI_NO_ERROR)
            {
                OutputTextBox.Text = $"Failed to open connection. Status: {status}";
                CommunicationWrapper.mlcommunication_destroyInstance(instance);
                return;
            }

            byte[] sendBuffer = new byte[64];
            sendBuffer[0] = 0xFE;
            // Byte 1 is the only header byte that differs from SendButton_Click.
            sendBuffer[1] = 0x01;
            sendBuffer[2] = 0x00;
            sendBuffer[3] = (ValueComboBox.SelectedItem as ComboBoxItem)?.Content.ToString() == "1000" ? (byte)0x02 : (byte)0x01;

            var sendStatus = CommunicationWrapper.mlcommunication_send(instance, sendBuffer, sendBuffer.Length, 1000);

            if (sendStatus != CNXNAPI_STATUS.CNXNAPI_NO_ERROR)
            {
                OutputTextBox.Text = $"Send buffer failed. Status: {sendStatus}";
            }
            else
            {
                // This message is overwritten below by the receive result in the same handler.
                OutputTextBox.Text = "Send buffer successful.";
            }

            byte[] receiveBuffer = new byte[64];
            int receiveLength = 0;
            // Waits with a timeout of 5, while the send above uses 1000.
            var receiveStatus = CommunicationWrapper.mlcommunication_receive(instance, receiveBuffer, receiveBuffer.Length, 5, ref receiveLength);

            if (receiveStatus == CNXNAPI_STATUS.CNXNAPI_NO_ERROR)
            {
                // Only the first reply byte is decoded, with the same 0x01 and 0x02 encoding the
                // handlers send; any other value is shown as its decimal number, e.g. 7 shows "7".
                int received = receiveBuffer[0];
                string receivedString;
                switch (received)
                {
                    case 0x01:
                        ValueComboBox.Text = "100";
                        receivedString = "100";
                        break;
                    case 0x02:
                        receivedString = "1000";
                        ValueComboBox.Text = "1000";
                        break;
                    default:
                        receivedString = received.ToString();
                        break;
                }
                OutputTextBox.Text = $"Receive buffer successful. Received {receivedString}.";
            }
            else
            {
                OutputTextBox.Text = "Receive buffer failed.";
            }

            CommunicationWrapper.mlcommunication_closeConnection(instance);
            CommunicationWrapper.mlcommunication_destroyInstance(instance);
        }
    }
}
