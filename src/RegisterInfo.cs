/*
 * The register that AccessRegister reads or writes, passed by value as 4 bytes.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RegisterInfo
	{
		[MarshalAs(UnmanagedType.U4)]
		public uint address;
	}
}
