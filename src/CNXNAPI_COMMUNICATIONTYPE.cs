/*
 * Communication target for createInstance; MainWindow always passes CNXNAPI_LEG_FPGA.
 */
namespace new_rec_Send_Gui
{
	public enum CNXNAPI_COMMUNICATIONTYPE
	{
		CNXNAPI_RTOS_FPGA,
		CNXNAPI_RTOS_MICRO,
		CNXNAPI_LEG_FPGA,
		CNXNAPI_LEG_MICRO
	}
}
