/*
 * Library version returned by value from mlcommunication_api_version; two plain ints keep it
 * blittable, as a by-value return must be.
 */
using System.Runtime.InteropServices;
namespace new_rec_Send_Gui
{
	[StructLayout(LayoutKind.Sequential)]
	public struct mlconnection_api_version
	{
		public int major;
		public int minor;
	}
}
