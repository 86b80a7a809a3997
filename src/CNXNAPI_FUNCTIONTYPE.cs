/*
 * Function type for ExecuteHWFunction, fixed at 0xF1 and 0xF2 for the native call.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_FUNCTIONTYPE
	{
		CNXNAPI_STREAMFUNC = 0xF1,
		CNXNAPI_AWGFUNC = 0xF2
	}
}
