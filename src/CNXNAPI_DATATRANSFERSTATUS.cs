/*
 * Outcome codes that SendBinaryData writes back through its ref status argument; explicit values
 * keep the numbering fixed, and only 4 means success.
 */
namespace new_rec_Send_Gui
{
    public enum CNXNAPI_DATATRANSFERSTATUS
    {
        TRANSFER_STATUS_SENDFAILED = 0,
        TRANSFER_STATUS_RCVTIMEOUT = 1,
        TRANSFER_STATUS_INVALIDRSP = 2,
        TRANSFER_STATUS_BINSEND_ERROR = 3,
        TRANSFER_STATUS_SUCCESS = 4,
        TRANSFER_STATUS_CONNECTERROR = 5,
        TRANSFER_STATUS_DDR_CRC_ERR = 6,
        TRANSFER_STATUS_FLASH_INIT_ERR = 7,
        TRANSFER_STATUS_FLASH_READ_ERR = 8,
        TRANSFER_STATUS_FLASH_ERASE_ERR = 9,
        TRANSFER_STATUS_FLASH_WRITE_ERR = 10,
        TRANSFER_STATUS_FLASH_CRC_ERR = 11,
    };
}
