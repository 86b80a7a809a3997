/*
 * Status returned by every native communication call; only CNXNAPI_NO_ERROR means success.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_STATUS
	{
		CNXNAPI_NO_ERROR,
		CNXNAPI_CONNECTION_ERROR,
		CNXNAPI_INVALID_PARAM,
		CNXNAPI_TIMEOUT
	}
}
