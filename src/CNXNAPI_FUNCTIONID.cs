/*
 * Function IDs for ExecuteHWFunction; the explicit values 0x1A to 0x1E are passed to the native
 * call unchanged.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_FUNCTIONID
	{
		CNXNAPI_ENABLEAWG = 0x1A,
		CNXNAPI_SETCLKMODE = 0x1B,
		CNXNAPI_LOADFW = 0x1C,
		CNXNAPI_UPDATESILAB = 0x1D,
		CNXNAPI_SETATTENUATION = 0x1E
	}
}
