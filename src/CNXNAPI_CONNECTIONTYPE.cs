/*
 * Link type for createInstance, ethernet 0 and USB 1.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_CONNECTIONTYPE
	{
		CNXNAPI_ETHERNET_CONNECTION,
		CNXNAPI_USB_CONNECTION
	}
}
