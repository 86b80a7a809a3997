/*
 * Register access direction for AccessRegister: read is 0, write is 1.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_REGISTERACCESS
	{
		CNXNAPI_READ,
		CNXNAPI_WRITE
	}
}
