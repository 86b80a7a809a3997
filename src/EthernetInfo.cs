/*
 * A board's Ethernet settings for GetEthernetInfo and SetEthernetInfo: three packed fixed-size
 * ANSI strings of 16 bytes, 48 in all, each holding one character less for the terminator.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EthernetInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string IP;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string SubnetMask;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string Gateway;
	}
}
