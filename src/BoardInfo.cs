/*
 * Board details filled by GetBoardInfo; packed fixed-size ANSI strings make 2+8+12+12+21 = 55
 * bytes, each string holding one character less than its size for the terminator.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct BoardInfo
	{
		[MarshalAs(UnmanagedType.U2)]
		public ushort boardID;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string HWRev;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
		public string FWRev;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
		public string FPGARev;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string SN;
	}
}
