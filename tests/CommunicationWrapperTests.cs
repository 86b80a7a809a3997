/*
 * The window's and CommunicationWrapper's jobs, run against the stand-in library and the two
 * boards of boards.txt; the boards keep their state across tests, so the tests run one at a time.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace new_rec_Send_Gui.Tests
{
    /// <summary>
    /// The three helpers chain together: Board lists the USB boards and picks one by index, UsbText
    /// turns it into a connection text, and Open builds a USB wrapper and opens it with that text.
    /// A test that calls Open stops at the open assert if its board is missing, and it must close
    /// the connection itself.
    /// </summary>
    public class CommunicationWrapperTests
    {
        /// <summary>
        /// Board lists into a 30-slot array and returns the entry at index without comparing it to
        /// nDevices. An index at or past the listed count returns an all-default entry, with a null
        /// name and zero ids and port, rather than an error.
        /// </summary>
        private static UsbDevieInfo Board(int index)
        {
            var devices = new UsbDevieInfo[30];
            int nDevices = 0;
            CommunicationWrapper.GetAllUsbDevices(devices, ref nDevices);
            return devices[index];
        }

        // The connection text that MainWindow builds for a board.
        private static string UsbText(UsbDevieInfo board)
        {
            // The port comes first, then the vendor and product ids, all in decimal. The second
            // listed board, with port 4, vendor 1027 and product 24592, gives "4,1027,24592".
            return $"{board.port},{board.v_id},{board.p_id}";
        }

        private static CommunicationWrapper Open(int index)
        {
            var wrapper = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.OpenConnection(UsbText(Board(index))));
            return wrapper;
        }

        // The window's 64-byte frame FE command 00 value.
        internal static byte[] Frame(byte command, byte value)
        {
            // Only bytes 0, 1 and 3 are set and the other 61 stay zero. Frame(0x01, 0x01) gives FE
            // 01 00 01 followed by sixty zero bytes.
            var frame = new byte[64];
            frame[0] = 0xFE;
            frame[1] = command;
            frame[3] = value;
            return frame;
        }

        [Fact]
        public void ListsTheUsbBoards()
        {
            var devices = new UsbDevieInfo[30];
            int nDevices = 0;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.GetAllUsbDevices(devices, ref nDevices));
            // The array has 30 slots, but only the first nDevices entries are filled. For that
            // reason the names are compared after Take(nDevices).
            Assert.Equal(2, nDevices);
            Assert.Equal(new[] { "Test Board One", "Test Board Two" }, devices.Take(nDevices).Select(d => d.deviceName));
            // The ids are in decimal here: 1027 and 24592 are hex 0403 and 6010, the same board
            // that ConnectionWrapperTests prints in hex.
            Assert.Equal("1027,24592,4", $"{devices[1].v_id},{devices[1].p_id},{devices[1].port}");
        }

        [Fact]
        public void SendThenReceiveAsTheWindowDoes()
        {
            var connectionString = UsbText(Board(0));
            // The first instance sends command 00 with value 02, then is closed and destroyed. The
            // second instance sends command 01 and reads 0x02 back, so the value set by the first
            // send outlives its instance.
            var instance = CommunicationWrapper.mlcommunication_createInstance(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_openConnection(instance, connectionString));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_send(instance, Frame(0x00, 0x02), 64, 1000));
            CommunicationWrapper.mlcommunication_closeConnection(instance);
            CommunicationWrapper.mlcommunication_destroyInstance(instance);

            instance = CommunicationWrapper.mlcommunication_createInstance(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_openConnection(instance, connectionString));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_send(instance, Frame(0x01, 0x01), 64, 1000));
            var receiveBuffer = new byte[64];
            int receiveLength = 0;
            // The receive asks for up to 64 bytes with a timeout of 5. The call sets receiveLength
            // to the number of bytes it delivered, which is a full 64-byte frame here.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_receive(instance, receiveBuffer, 64, 5, ref receiveLength));
            Assert.Equal(64, receiveLength);
            Assert.Equal(0x02, receiveBuffer[0]);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, CommunicationWrapper.mlcommunication_closeConnection(instance));
            CommunicationWrapper.mlcommunication_destroyInstance(instance);
        }

        [Fact]
        public void WritesAndReadsRegistersAndTheBoardId()
        {
            var wrapper = Open(1);
            ushort value = 0xBEEF, bid = 0;
            // Writes 0xBEEF to register 7 of the second board. The value is then zeroed before the
            // read, so the later assert only passes if the read fills it.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.AccessRegister(CNXNAPI_REGISTERACCESS.CNXNAPI_WRITE, new RegisterInfo { address = 7 }, ref value));
            value = 0;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.AccessRegister(CNXNAPI_REGISTERACCESS.CNXNAPI_READ, new RegisterInfo { address = 7 }, ref value));
            Assert.Equal(0xBEEF, value);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.ReadBoardID(ref bid));
            // The second board reports id 2, while the first reports 1 in ReadsTheBoardInfo.
            Assert.Equal(2, bid);
            wrapper.CloseConnection();
            wrapper.DestroyInstance();
        }

        [Fact]
        public void WritesAndReadsBlocks()
        {
            var wrapper = Open(0);
            // The first argument of BlockWrite and BlockRead is the block count. The five data
            // bytes fill the blocks in order: 1, 2, 3 go to addresses 100 to 102 and 4, 5 go to 10
            // to 11, so req reports 5.
            var blocks = new[] { new BlockInfo { startingAddress = 100, length = 3 }, new BlockInfo { startingAddress = 10, length = 2 } };
            int req = 0;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.BlockWrite(2, blocks, new byte[] { 1, 2, 3, 4, 5 }, ref req));
            Assert.Equal(5, req);
            var read = new byte[4];
            // The read takes 10 to 11 and then 101 to 102, giving 4, 5 and then 2, 3. Its req of 4
            // is the sum of the two lengths.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.BlockRead(2, new[] { blocks[1], new BlockInfo { startingAddress = 101, length = 2 } }, read, ref req));
            Assert.Equal(4, req);
            Assert.Equal(new byte[] { 4, 5, 2, 3 }, read);
            wrapper.CloseConnection();
        }

        [Fact]
        public void WritesAndReadsADaughterCardRegister()
        {
            var wrapper = Open(0);
            ushort data = 0x0A0B;
            // A first argument of 1 stores 0x0A0B and 0 reads it back. The fourth argument picks
            // the slot: reading slot 4 gives 0 and reading slot 3 gives the stored 0x0A0B.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.AccessDaughterCardRegister(1, 0x50, 0, 3, ref data));
            data = 0;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.AccessDaughterCardRegister(0, 0x50, 0, 4, ref data));
            Assert.Equal(0, data);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.AccessDaughterCardRegister(0, 0x50, 0, 3, ref data));
            Assert.Equal(0x0A0B, data);
            wrapper.CloseConnection();
        }

        [Fact]
        public void ExecutesAHardwareFunction()
        {
            var wrapper = Open(0);
            int req = 0;
            // The six-byte zero buffer is sent with length 6, and req reports the 6 bytes handled.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.ExecuteHWFunction(CNXNAPI_FUNCTIONTYPE.CNXNAPI_AWGFUNC, CNXNAPI_FUNCTIONID.CNXNAPI_SETATTENUATION, new byte[6], 6, ref req));
            Assert.Equal(6, req);
            wrapper.CloseConnection();
        }

        [Fact]
        public void ChangesTheEthernetSettingsAndDhcpMode()
        {
            var wrapper = Open(1);
            var info = new EthernetInfo();
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.GetEthernetInfo(ref info));
            // The second board starts at 127.0.0.12. The new address fits in the 16-byte field,
            // which holds at most 15 characters.
            Assert.Equal("127.0.0.12", info.IP);
            info.IP = "127.0.0.22";
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.SetEthernetInfo(info));
            bool dhcp = false;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.SetDHCPMode(true));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.GetDHCPMode(ref dhcp));
            Assert.True(dhcp);

            // After the change, an Ethernet wrapper cannot open the old address but can open the
            // new one. A board id of 2 confirms it is the same board. Nothing here is closed or
            // restored, so the board keeps the new address and DHCP mode for the tests that
            // follow.
            var ethernet = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_ETHERNET_CONNECTION);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, ethernet.OpenConnection("127.0.0.12"));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, ethernet.OpenConnection("127.0.0.22"));
            ushort bid = 0;
            ethernet.ReadBoardID(ref bid);
            Assert.Equal(2, bid);
        }

        [Fact]
        public void ReadsTheBoardInfo()
        {
            var wrapper = Open(0);
            var info = new BoardInfo();
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.GetBoardInfo(ref info));
            Assert.Equal(1, info.boardID);
            // The serial number matches the name under which the first board is listed.
            Assert.Equal("Test Board One", info.SN);
            Assert.False(string.IsNullOrEmpty(info.FPGARev));
            wrapper.CloseConnection();
        }

        [Fact]
        public void SendsBinaryData()
        {
            var wrapper = Open(0);
            // The status starts as SENDFAILED, so the success assert shows that the call wrote the
            // status itself.
            var status = CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_SENDFAILED;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.SendBinaryData(new byte[] { 1, 2, 3 }, 3, 100, "127.0.0.11", ref status));
            Assert.Equal(CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_SUCCESS, status);
            wrapper.CloseConnection();
        }

        [Fact]
        public void StartsTheBootloader()
        {
            var wrapper = Open(0);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.StartBootloader());
            wrapper.CloseConnection();
        }

        [Fact]
        public void ReportsTheApiVersion()
        {
            var version = CommunicationWrapper.mlcommunication_APIVersion();
            Assert.Equal("1.0", $"{version.major}.{version.minor}");
            // Assert.Equal compares the two structs field by field, so the instance call must
            // report the same major and minor as the static call.
            Assert.Equal(version, new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION).APIVersion());
        }

        [Fact]
        public void AnUnknownBoardDoesNotOpen()
        {
            var wrapper = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_USB_CONNECTION);
            // Port 9 matches no listed board, even though 1027 and 24577 (hex 0403 and 6001) are
            // the first board's ids. An IP address passed to a USB wrapper also fails, as does an
            // Ethernet address that no board holds.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, wrapper.OpenConnection("9,1027,24577"));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, wrapper.OpenConnection("127.0.0.11"));
            var ethernet = new CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE.CNXNAPI_LEG_FPGA, CNXNAPI_CONNECTIONTYPE.CNXNAPI_ETHERNET_CONNECTION);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, ethernet.OpenConnection("127.0.0.99"));
        }

        [Fact]
        public void CallsOnAClosedConnectionFail()
        {
            var wrapper = Open(0);
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_NO_ERROR, wrapper.CloseConnection());
            // Once the connection is closed, a second close, a send and a binary send each return
            // CONNECTION_ERROR.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, wrapper.CloseConnection());
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, wrapper.Send(Frame(0x00, 0x01), 64, 1000));
            // The status starts as SUCCESS, so the final assert shows the call wrote CONNECTERROR.
            var status = CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_SUCCESS;
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_CONNECTION_ERROR, wrapper.SendBinaryData(new byte[] { 1 }, 1, 100, "127.0.0.11", ref status));
            Assert.Equal(CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_CONNECTERROR, status);
        }

        [Fact]
        public void ReceiveWithNothingAskedTimesOut()
        {
            var wrapper = Open(0);
            int receiveLength = 0;
            // No command 01 was sent first, so nothing is waiting, and the receive gives up after
            // its timeout of 5.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_TIMEOUT, wrapper.Receive(new byte[64], 64, 5, ref receiveLength));
            wrapper.CloseConnection();
        }

        [Fact]
        public void RefusedArgumentsAreInvalid()
        {
            var wrapper = Open(0);
            ushort value = 0;
            int req = 0;
            var status = CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_SUCCESS;
            // Each call below is refused with INVALID_PARAM: a frame with command 02, register
            // 100000, a block of length 10 starting at 4090, function id 0x1F, and zero bytes of
            // binary data.
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_INVALID_PARAM, wrapper.Send(Frame(0x02, 0x01), 64, 1000));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_INVALID_PARAM, wrapper.AccessRegister(CNXNAPI_REGISTERACCESS.CNXNAPI_READ, new RegisterInfo { address = 100000 }, ref value));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_INVALID_PARAM, wrapper.BlockRead(1, new[] { new BlockInfo { startingAddress = 4090, length = 10 } }, new byte[10], ref req));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_INVALID_PARAM, wrapper.ExecuteHWFunction(CNXNAPI_FUNCTIONTYPE.CNXNAPI_STREAMFUNC, (CNXNAPI_FUNCTIONID)0x1F, new byte[1], 1, ref req));
            Assert.Equal(CNXNAPI_STATUS.CNXNAPI_INVALID_PARAM, wrapper.SendBinaryData(new byte[0], 0, 100, "127.0.0.11", ref status));
            // The status starts as SUCCESS, so the assert shows a refused binary send writes
            // SENDFAILED.
            Assert.Equal(CNXNAPI_DATATRANSFERSTATUS.TRANSFER_STATUS_SENDFAILED, status);
            wrapper.CloseConnection();
        }
    }
}
