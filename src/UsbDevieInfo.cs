/*
 * One USB board as the device listings fill it: a 64-byte ANSI name, the USB vendor and product
 * ids and the port, 64+2+2+4 = 72 packed bytes.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct UsbDevieInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string deviceName;
		[MarshalAs(UnmanagedType.U2)]
		public ushort v_id;
		[MarshalAs(UnmanagedType.U2)]
		public ushort p_id;
		[MarshalAs(UnmanagedType.I4)]
		public int port;
	}
}
