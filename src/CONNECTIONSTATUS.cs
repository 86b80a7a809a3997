/*
 * Status returned by the ConnectionWrapper calls: success 0, any failure 1.
 */
namespace new_rec_Send_Gui
{
	public enum CONNECTIONSTATUS
	{
		CONNECTION_SUCCESS,
		CONNECTION_FAILED
	}
}
