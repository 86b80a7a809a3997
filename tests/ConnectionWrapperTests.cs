/*
 * ConnectionWrapper's connection and board listings, run against the stand-in library and the
 * boards of boards.txt.
 */
using System.Linq;
using Xunit;

namespace new_rec_Send_Gui.Tests
{
    public class ConnectionWrapperTests
    {
        [Fact]
        public void SendsAndReceivesOverItsConnection()
        {
            var connection = new ConnectionWrapper(CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            // Unlike CommunicationWrapper's connection text, this takes "vendor,product,250" with
            // the port as a separate argument. Vendor 1027, product 24592 and port 4 are the
            // second board.
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.OpenConnection("1027,24592,250", 4));
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.Send(CommunicationWrapperTests.Frame(0x00, 0x02), 64));
            // The same command 00 then 01 sequence as the CommunicationWrapper test, sent with no
            // timeout argument, yields 0x02 in the first received byte.
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.Send(CommunicationWrapperTests.Frame(0x01, 0x01), 64));
            var data = new byte[64];
            int receiveLength = 0;
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.Receive(data, 64, ref receiveLength));
            Assert.Equal(64, receiveLength);
            Assert.Equal(0x02, data[0]);
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.CloseConnection());
            connection.DestroyInstance();
        }

        [Fact]
        public void ListsTheSerialAndUsbBoards()
        {
            var serial = new CNX_SerialDevieInfo[30];
            var usb = new UsbDevieInfo[30];
            int nSerial = 0, nUsb = 0;
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, ConnectionWrapper.Get_all_devices_SRL(serial, ref nSerial));
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, ConnectionWrapper.Get_all_devices_USB(usb, ref nUsb));
            Assert.Equal(new[] { "Test Board One:3", "Test Board Two:4" }, serial.Take(nSerial).Select(d => $"{d.deviceName}:{d.port}"));
            // X4 prints the ids as four hex digits, so the decimal vendor 1027 appears as 0403.
            Assert.Equal(new[] { "Test Board One:0403:6001", "Test Board Two:0403:6010" }, usb.Take(nUsb).Select(d => $"{d.deviceName}:{d.v_id:X4}:{d.p_id:X4}"));
        }

        [Fact]
        public void AnUnknownBoardDoesNotOpenAndASecondCloseFails()
        {
            var connection = new ConnectionWrapper(CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            // Port 3 holds the first board, so the second board's product id 24592 fails there and
            // the first board's 24577 succeeds. The second close then fails because nothing is
            // open.
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_FAILED, connection.OpenConnection("1027,24592,250", 3));
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.OpenConnection("1027,24577,250", 3));
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_SUCCESS, connection.CloseConnection());
            Assert.Equal(CONNECTIONSTATUS.CONNECTION_FAILED, connection.CloseConnection());
        }
    }
}
