/*
 * Binds the exported functions of the native communication library through P/Invoke and wraps them
 * around one native handle. The constructor creates the handle, every instance method passes it as
 * the first argument and returns the native status unchanged, and DestroyInstance releases it, so
 * calls must fall between those two. Device enumeration and the version query need no handle and
 * are static. The externs are public as well, and MainWindow calls them directly with handles it
 * creates itself.
 */
using System;
using System.Runtime.InteropServices;

namespace new_rec_Send_Gui
{
    public class CommunicationWrapper
    {
        /// <summary>
        /// Resolved by the normal Windows DLL search at the first call into any of these imports,
        /// which for a wrapper object is its constructor, so a missing library surfaces there as
        /// DllNotFoundException.
        /// </summary>
        public const string DLLPATH = "CommunicationManager.dll";
        /// <summary>
        /// Opaque native handle returned by createInstance; being readonly, one wrapper always
        /// addresses the same native instance, and the field still holds the old value after
        /// DestroyInstance.
        /// </summary>
        private readonly IntPtr instance;

        /// <summary>
        /// EntryPoint maps this differently cased C# name onto the export; every import here uses
        /// Cdecl, which must match how the library exports its functions or the stack is left
        /// unbalanced after each call.
        /// </summary>
        [DllImport(DLLPATH, EntryPoint = "mlcommunication_api_version", CallingConvention = CallingConvention.Cdecl)]
        public static extern mlconnection_api_version mlcommunication_APIVersion(); 

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr mlcommunication_createInstance(CNXNAPI_COMMUNICATIONTYPE comType, CNXNAPI_CONNECTIONTYPE conType);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern void mlcommunication_destroyInstance(IntPtr mlcommunicationapi);

        /// <summary>
        /// CharSet.Ansi passes the string as a null-terminated single-byte copy; MainWindow passes
        /// its "port,vid,pid" text here.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern CNXNAPI_STATUS mlcommunication_openConnection(IntPtr instance, string IP);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_closeConnection(IntPtr instance);

        /// <summary>
        /// RegisterInfo is passed by value as a copy, while t_data goes by reference so the native
        /// side can write a value back into the caller's variable.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_accessRegister(IntPtr instance, CNXNAPI_REGISTERACCESS t_rw, RegisterInfo t_info, ref ushort t_data);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_readBoardID(IntPtr instance, ref ushort bid); 

        /// <summary>
        /// info holds numOfBlocks BlockInfo entries marshaled as a packed array; req is passed by
        /// pointer so the native side can update it.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_blockWrite(IntPtr instance, int numOfBlocks, BlockInfo[] info, byte[] data, ref int req);

        /// <summary>
        /// The byte array is pinned for the call, so bytes the native side writes into rcvData are
        /// visible to the caller afterward.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_blockRead(IntPtr instance, int numOfBlocks, BlockInfo[] info, byte[] rcvData, ref int req);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_accessDaughterCardRegister(IntPtr instance, UInt16 Read_Write, UInt16 DC_I2C_add, UInt16 DC_I2C_data, UInt16 Reg, ref UInt16 Data);

        /// <summary>
        /// receiveTO defaults to -1 when omitted; optional values are compiled into callers, which
        /// is why ExecuteHWFunction repeats the same default.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_executeHWFunction(IntPtr instance, CNXNAPI_FUNCTIONTYPE functionType, CNXNAPI_FUNCTIONID functionID, byte[] data, int dataSize, ref int req, int receiveTO = -1);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_getEthernetInfo(IntPtr instance, ref EthernetInfo info);
        
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_setEthernetInfo(IntPtr instance, EthernetInfo info);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_getBoardInfo(IntPtr instance, ref BoardInfo info);

        /// <summary>
        /// A C# bool marshals by default as a 4-byte Win32 BOOL, which the native signature must
        /// accept.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_setDHCPMode(IntPtr instance, bool isOn);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_getDHCPMode(IntPtr instance, ref bool isOn);

        /// <summary>
        /// [Out] makes the marshaler copy the native-filled structs back into the caller's array,
        /// so the array must be allocated beforehand; nDevices comes back as the count MainWindow
        /// uses to take entries.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_getAllUsbDevices([Out] UsbDevieInfo[] devices, ref int nDevices);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_send(IntPtr instance, byte[] data, int dataLength, int timeout);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_receive(IntPtr instance, byte[] data, int dataLength, int timeout, ref int receiveLength);

        /// <summary>
        /// status is written by the native side and reports a CNXNAPI_DATATRANSFERSTATUS separate
        /// from the returned CNXNAPI_STATUS.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern CNXNAPI_STATUS mlcommunication_sendBinaryData(IntPtr instance, byte[] data, int length, int rcvTimeout, string IP, ref CNXNAPI_DATATRANSFERSTATUS status);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        public static extern CNXNAPI_STATUS mlcommunication_startBootloader(IntPtr instance);

        public mlconnection_api_version APIVersion()
        {
            return mlcommunication_APIVersion();
        }

        /// <summary>
        /// Creates the native instance immediately, so each wrapper loads the library and holds its
        /// own handle from construction on.
        /// </summary>
        public CommunicationWrapper(CNXNAPI_COMMUNICATIONTYPE comType, CNXNAPI_CONNECTIONTYPE conType)
        {
            instance = mlcommunication_createInstance(comType, conType);
        }

        /// <summary>
        /// Releases the native handle; the field is not cleared, so no other instance method may
        /// run on this wrapper afterward.
        /// </summary>
        public void DestroyInstance()
        {
            mlcommunication_destroyInstance(instance);
        }

        public CNXNAPI_STATUS OpenConnection(string IP)
        {
            return mlcommunication_openConnection(instance, IP);
        }

        public CNXNAPI_STATUS CloseConnection()
        {
            return mlcommunication_closeConnection(instance);
        }

        public CNXNAPI_STATUS AccessRegister(CNXNAPI_REGISTERACCESS t_rw, RegisterInfo t_info, ref ushort t_data)
        {
            return mlcommunication_accessRegister(instance, t_rw, t_info, ref t_data);
        }

        public CNXNAPI_STATUS ReadBoardID(ref ushort bid)
        {
            return mlcommunication_readBoardID(instance, ref bid);
        }

        public CNXNAPI_STATUS BlockWrite(int numOfBlocks, BlockInfo[] info, byte[] data, ref int req)
        {
            return mlcommunication_blockWrite(instance, numOfBlocks, info, data, ref req);
        }

        public CNXNAPI_STATUS BlockRead(int numOfBlocks, BlockInfo[] info, byte[] rcvData, ref int req)
        {
            return mlcommunication_blockRead(instance, numOfBlocks, info, rcvData, ref req);
        }

        public CNXNAPI_STATUS AccessDaughterCardRegister(UInt16 Read_Write, UInt16 DC_I2C_add, UInt16 DC_I2C_data, UInt16 Reg, ref UInt16 Data)
        {
            return mlcommunication_accessDaughterCardRegister(instance, Read_Write, DC_I2C_add, DC_I2C_data, Reg, ref Data);
        }

        public CNXNAPI_STATUS ExecuteHWFunction(CNXNAPI_FUNCTIONTYPE functionType, CNXNAPI_FUNCTIONID functionID, byte[] data, int dataSize, ref int req, int receiveTO = -1)
        {
            return mlcommunication_executeHWFunction(instance, functionType, functionID, data, dataSize, ref req, receiveTO);
        }

        public CNXNAPI_STATUS GetEthernetInfo(ref EthernetInfo info)
        {
            return mlcommunication_getEthernetInfo(instance, ref info);
        }

        public CNXNAPI_STATUS SetEthernetInfo(EthernetInfo info)
        {
            return mlcommunication_setEthernetInfo(instance, info);
        }

        public CNXNAPI_STATUS GetBoardInfo(ref BoardInfo info)
        {
            return mlcommunication_getBoardInfo(instance, ref info);
        }

        public CNXNAPI_STATUS SetDHCPMode(bool isOn)
        {
            return mlcommunication_setDHCPMode(instance, isOn);
        }

        public CNXNAPI_STATUS GetDHCPMode(ref bool isOn)
        {
            return mlcommunication_getDHCPMode(instance, ref isOn);
        }

        /// <summary>
        /// Static because enumeration needs no handle; the caller supplies the buffer, as
        /// ScanButton_Click does with 30 entries.
        /// </summary>
        public static CNXNAPI_STATUS GetAllUsbDevices(UsbDevieInfo[] mlDevices, ref int nDevices)
        {
            return mlcommunication_getAllUsbDevices(mlDevices, ref nDevices);
        }

        public CNXNAPI_STATUS Send(byte[] data, int dataLength, int timeout)
        {
            return mlcommunication_send(instance, data, dataLength, timeout);
        }

        /// <summary>
        /// data must hold at least dataLength bytes; receiveLength is passed by reference so the
        /// native side can set it.
        /// </summary>
        public CNXNAPI_STATUS Receive(byte[] data, int dataLength, int timeout, ref int receiveLength)
        {
            return mlcommunication_receive(instance, data, dataLength, timeout, ref receiveLength);
        }

        public CNXNAPI_STATUS SendBinaryData(byte[] data, int length, int rcvTimeout, string IP, ref CNXNAPI_DATATRANSFERSTATUS status)
        {
            return mlcommunication_sendBinaryData(instance, data, length, rcvTimeout, IP, ref status);
        }

        public CNXNAPI_STATUS StartBootloader()
        {
            return mlcommunication_startBootloader(instance);
        }
    }
}
