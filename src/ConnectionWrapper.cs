/*
 * Wraps a second family of native connection functions from the same library around its own
 * handle, adding a timeout that OpenConnection can set and that Send and Receive reuse. Serial and
 * USB device listing are static and need no handle.
 */
using System;
using System.Runtime.InteropServices;

namespace new_rec_Send_Gui
{
    public class ConnectionWrapper
    {
        private const string DLLPATH = "CommunicationManager.dll";
        private readonly IntPtr instance;

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr ml_cnxn_createInstance(CNXNAPI_CONNECTIONTYPE conType);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ml_cnxn_destroyInstance(IntPtr instance);

        /// <summary>
        /// No CharSet is given, so the string marshals with the .NET Framework default, a
        /// single-byte ANSI copy.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_openConnection(IntPtr instance, string param, int port);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_closeConnection(IntPtr instance);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_send(IntPtr instance, byte[] data, int dataLength, int timeout);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_receive(IntPtr instance, byte[] data, int dataLength, int timeout, ref int receiveLength);

        /// <summary>
        /// [Out] copies the filled device structs back into the caller's preallocated array;
        /// nDevices comes back by reference.
        /// </summary>
        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_get_all_devices_SRL([Out] CNX_SerialDevieInfo[] devices, ref int nDevices);

        [DllImport(DLLPATH, CallingConvention = CallingConvention.Cdecl)]
        private static extern CONNECTIONSTATUS ml_cnxn_get_all_devices_USB([Out] UsbDevieInfo[] devices, ref int nDevices);

        /// <summary>
        /// Timeout passed to every Send and Receive; it starts at 5000 and changes only when
        /// OpenConnection parses one from its argument.
        /// </summary>
        private int timeout = 5000;

        public ConnectionWrapper(CNXNAPI_CONNECTIONTYPE conType)
        {
            instance = ml_cnxn_createInstance(conType);
        }

        public void DestroyInstance()
        {
            ml_cnxn_destroyInstance(instance);
        }

        public CONNECTIONSTATUS OpenConnection(string param, int port)
        {
            // A comma-separated param must have at least three fields with an integer third, or
            // the Split indexing or Convert.ToInt32 throws before the connection is attempted;
            // "a,b,250" sets timeout to 250.
            if (param.Contains(","))
            {
                timeout = Convert.ToInt32(param.Split(',')[2]);
            }

            return ml_cnxn_openConnection(instance, param, port);
        }

        public CONNECTIONSTATUS CloseConnection()
        {
            // Any managed exception from the call, such as a missing library or entry point, is
            // reported as CONNECTION_FAILED instead of propagating.
            try
            {
                return ml_cnxn_closeConnection(instance);
            }
            catch (Exception)
            {
                return CONNECTIONSTATUS.CONNECTION_FAILED;
            }
        }


        public CONNECTIONSTATUS Send(byte[] data, int dataLength)
        {
            return ml_cnxn_send(instance, data, dataLength, timeout);
        }

        public CONNECTIONSTATUS Receive(byte[] data, int dataLength, ref int receiveLength)
        {
            return ml_cnxn_receive(instance, data, dataLength, timeout, ref receiveLength);
        }

        public static CONNECTIONSTATUS Get_all_devices_SRL(CNX_SerialDevieInfo[] mldevices, ref int nDevices)
        {
            return ml_cnxn_get_all_devices_SRL(mldevices, ref nDevices);
        }

        public static CONNECTIONSTATUS Get_all_devices_USB(UsbDevieInfo[] mldevices, ref int nDevices)
        {
            return ml_cnxn_get_all_devices_USB(mldevices, ref nDevices);
        }
    }
}
