/*
 * The serial side of one board for Get_all_devices_SRL: a 64-byte ANSI name and the port, 68
 * packed bytes.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CNX_SerialDevieInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string deviceName;
		[MarshalAs(UnmanagedType.I4)]
		public int port;
	}
}
