/*
 * Start address and length of one block for the block calls, packed into 8 bytes.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct BlockInfo
	{
		[MarshalAs(UnmanagedType.U4)]
		public uint startingAddress;
		[MarshalAs(UnmanagedType.I4)]
		public int length;
	}
}
