/*
 * Stand-in for the board maker's native library CommunicationManager.dll and the FPGA boards
 * behind it, so the program runs without either. It exports only the functions that
 * CommunicationWrapper.cs and ConnectionWrapper.cs import, the ml_cnxn_ ones running through
 * the mlcommunication_ ones. The boards come from the text file that COMMUNICATIONMANAGER_BOARDS
 * names, one "name,vid,pid,port,ip" a line (vid and pid in hex), and keep their state for the
 * life of the process; no network address is ever dialled.
 * Build: gcc -shared -fPIC -o CommunicationManager.dll CommunicationManager.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { CNXNAPI_NO_ERROR, CNXNAPI_CONNECTION_ERROR, CNXNAPI_INVALID_PARAM, CNXNAPI_TIMEOUT };
enum { CONNECTION_SUCCESS, CONNECTION_FAILED };
enum { CNXNAPI_ETHERNET_CONNECTION, CNXNAPI_USB_CONNECTION };
enum { CNXNAPI_READ, CNXNAPI_WRITE };
enum { TRANSFER_STATUS_SENDFAILED = 0, TRANSFER_STATUS_SUCCESS = 4, TRANSFER_STATUS_CONNECTERROR = 5 };

/* The C# structs' layouts, packed byte for byte. */
#pragma pack(push, 1)
typedef struct { char deviceName[64]; uint16_t v_id, p_id; int32_t port; } UsbDevieInfo;
typedef struct { char deviceName[64]; int32_t port; } CNX_SerialDevieInfo;
typedef struct { uint32_t address; } RegisterInfo;
typedef struct { uint32_t startingAddress; int32_t length; } BlockInfo;
typedef struct { char IP[16], SubnetMask[16], Gateway[16]; } EthernetInfo;
typedef struct { uint16_t boardID; char HWRev[8], FWRev[12], FPGARev[12], SN[21]; } BoardInfo;
#pragma pack(pop)
typedef struct { int32_t major, minor; } mlconnection_api_version;

#define MAX_BOARDS 30
#define FRAME_SIZE 64
#define REGISTERS 256
#define MEMORY_SIZE 4096
#define DC_REGISTERS 64
#define REVISION "stub-1"

typedef struct {
    UsbDevieInfo usb;
    uint16_t line;
    unsigned char setting, reply[FRAME_SIZE];
    int replyLength;
    uint16_t registers[REGISTERS];
    unsigned char memory[MEMORY_SIZE];
    struct { uint16_t address, reg, value; } dc[DC_REGISTERS];
    int dcCount;
    EthernetInfo ethernet;
    int dhcp, bootloader;
    unsigned char *binary;
    int binaryLength;
} Board;

typedef struct { int conType; Board *board; } Instance;

static Board boards[MAX_BOARDS];
static int boardCount = -1;

static void load_boards(void)
{
    const char *path = getenv("COMMUNICATIONMANAGER_BOARDS");
    FILE *file;
    char text[256];
    uint16_t line = 0;
    if (boardCount >= 0)
        return;
    boardCount = 0;
    file = path ? fopen(path, "r") : NULL;
    while (file && boardCount < MAX_BOARDS && fgets(text, sizeof text, file)) {
        Board *b = &boards[boardCount];
        line++;
        if (sscanf(text, "%63[^,],%hx,%hx,%d,%15[^,\r\n]", b->usb.deviceName, &b->usb.v_id,
                   &b->usb.p_id, &b->usb.port, b->ethernet.IP) == 5) {
            b->line = line;
            b->setting = 0x01;
            boardCount++;
        }
    }
    if (file)
        fclose(file);
}

mlconnection_api_version mlcommunication_api_version(void)
{
    mlconnection_api_version version = { 1, 0 };
    return version;
}

int mlcommunication_getAllUsbDevices(UsbDevieInfo *devices, int *nDevices)
{
    load_boards();
    for (int i = 0; i < boardCount; i++)
        devices[i] = boards[i].usb;
    *nDevices = boardCount;
    return CNXNAPI_NO_ERROR;
}

Instance *mlcommunication_createInstance(int comType, int conType)
{
    Instance *in = calloc(1, sizeof *in);
    in->conType = conType;
    return in;
}

void mlcommunication_destroyInstance(Instance *in)
{
    free(in);
}

/* Opens in on the board that text names: its current IP over Ethernet, else the USB port, vid
 * and pid that the caller read from its text (fields = how many it read). */
static int open_board(Instance *in, const char *text, int fields, int port, int vid, int pid)
{
    load_boards();
    in->board = NULL;
    for (int i = 0; i < boardCount && !in->board; i++) {
        Board *b = &boards[i];
        if (in->conType == CNXNAPI_ETHERNET_CONNECTION ? strcmp(b->ethernet.IP, text) == 0
            : fields == 3 && b->usb.port == port && b->usb.v_id == vid && b->usb.p_id == pid)
            in->board = b;
    }
    return in->board ? CNXNAPI_NO_ERROR : CNXNAPI_CONNECTION_ERROR;
}

/* USB text: "port,vid,pid" in decimal. */
int mlcommunication_openConnection(Instance *in, const char *text)
{
    int port = 0, vid = 0, pid = 0;
    int fields = sscanf(text, "%d,%d,%d", &port, &vid, &pid);
    return open_board(in, text, fields, port, vid, pid);
}

int mlcommunication_closeConnection(Instance *in)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    in->board = NULL;
    return CNXNAPI_NO_ERROR;
}

/* FE 00 00 v stores v as the setting; FE 01 00 v queues a reply whose byte 0 is the setting. */
int mlcommunication_send(Instance *in, const unsigned char *data, int dataLength, int timeout)
{
    Board *b = in->board;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    if (dataLength != FRAME_SIZE || data[0] != 0xFE || data[1] > 0x01 || data[2] != 0x00)
        return CNXNAPI_INVALID_PARAM;
    if (data[1] == 0x00) {
        b->setting = data[3];
    } else {
        memset(b->reply, 0, FRAME_SIZE);
        b->reply[0] = b->setting;
        b->replyLength = FRAME_SIZE;
    }
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_receive(Instance *in, unsigned char *data, int dataLength, int timeout, int *receiveLength)
{
    Board *b = in->board;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    if (!b->replyLength)
        return CNXNAPI_TIMEOUT;
    *receiveLength = dataLength < b->replyLength ? dataLength : b->replyLength;
    memcpy(data, b->reply, *receiveLength);
    b->replyLength = 0;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_accessRegister(Instance *in, int t_rw, RegisterInfo t_info, uint16_t *t_data)
{
    Board *b = in->board;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    if (t_info.address >= REGISTERS)
        return CNXNAPI_INVALID_PARAM;
    if (t_rw == CNXNAPI_READ)
        *t_data = b->registers[t_info.address];
    else
        b->registers[t_info.address] = *t_data;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_readBoardID(Instance *in, uint16_t *bid)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    *bid = in->board->line;
    return CNXNAPI_NO_ERROR;
}

/* Moves each block between the board's memory and its run of data, which follows the run of
 * the block before it. */
static int move_blocks(Instance *in, int numOfBlocks, const BlockInfo *info, unsigned char *data, int *req, int write)
{
    Board *b = in->board;
    *req = 0;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    for (int i = 0; i < numOfBlocks; i++) {
        if (info[i].length < 0 || info[i].startingAddress > MEMORY_SIZE
            || info[i].length > MEMORY_SIZE - (int)info[i].startingAddress)
            return CNXNAPI_INVALID_PARAM;
        if (write)
            memcpy(b->memory + info[i].startingAddress, data + *req, info[i].length);
        else
            memcpy(data + *req, b->memory + info[i].startingAddress, info[i].length);
        *req += info[i].length;
    }
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_blockWrite(Instance *in, int numOfBlocks, const BlockInfo *info, unsigned char *data, int *req)
{
    return move_blocks(in, numOfBlocks, info, data, req, 1);
}

int mlcommunication_blockRead(Instance *in, int numOfBlocks, const BlockInfo *info, unsigned char *rcvData, int *req)
{
    return move_blocks(in, numOfBlocks, info, rcvData, req, 0);
}

/* One 16-bit value per daughter card address and register; Read_Write 0 reads, 1 stores. */
int mlcommunication_accessDaughterCardRegister(Instance *in, uint16_t Read_Write, uint16_t DC_I2C_add,
                                               uint16_t DC_I2C_data, uint16_t Reg, uint16_t *Data)
{
    Board *b = in->board;
    int i = 0;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    while (i < b->dcCount && (b->dc[i].address != DC_I2C_add || b->dc[i].reg != Reg))
        i++;
    if (Read_Write == 0) {
        *Data = i < b->dcCount ? b->dc[i].value : 0;
        return CNXNAPI_NO_ERROR;
    }
    if (i == DC_REGISTERS)
        return CNXNAPI_INVALID_PARAM;
    if (i == b->dcCount) {
        b->dc[i].address = DC_I2C_add;
        b->dc[i].reg = Reg;
        b->dcCount++;
    }
    b->dc[i].value = *Data;
    return CNXNAPI_NO_ERROR;
}

/* functionType must be CNXNAPI_STREAMFUNC or CNXNAPI_AWGFUNC, functionID one of 0x1A to 0x1E. */
int mlcommunication_executeHWFunction(Instance *in, int functionType, int functionID,
                                      const unsigned char *data, int dataSize, int *req, int receiveTO)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    if ((functionType != 0xF1 && functionType != 0xF2) || functionID < 0x1A || functionID > 0x1E)
        return CNXNAPI_INVALID_PARAM;
    *req = dataSize;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_getEthernetInfo(Instance *in, EthernetInfo *info)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    *info = in->board->ethernet;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_setEthernetInfo(Instance *in, EthernetInfo info)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    in->board->ethernet = info;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_getDHCPMode(Instance *in, int *isOn)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    *isOn = in->board->dhcp;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_setDHCPMode(Instance *in, int isOn)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    in->board->dhcp = isOn;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_getBoardInfo(Instance *in, BoardInfo *info)
{
    Board *b = in->board;
    if (!b)
        return CNXNAPI_CONNECTION_ERROR;
    info->boardID = b->line;
    snprintf(info->HWRev, sizeof info->HWRev, "%s", REVISION);
    snprintf(info->FWRev, sizeof info->FWRev, "%s", REVISION);
    snprintf(info->FPGARev, sizeof info->FPGARev, "%s", REVISION);
    snprintf(info->SN, sizeof info->SN, "%s", b->usb.deviceName);
    return CNXNAPI_NO_ERROR;
}

/* The board keeps the bytes; IP must be the board's current Ethernet address. */
int mlcommunication_sendBinaryData(Instance *in, const unsigned char *data, int length, int rcvTimeout,
                                   const char *IP, int *status)
{
    Board *b = in->board;
    if (!b || strcmp(IP, b->ethernet.IP) != 0) {
        *status = TRANSFER_STATUS_CONNECTERROR;
        return CNXNAPI_CONNECTION_ERROR;
    }
    if (!data || length <= 0) {
        *status = TRANSFER_STATUS_SENDFAILED;
        return CNXNAPI_INVALID_PARAM;
    }
    free(b->binary);
    b->binary = malloc(length);
    memcpy(b->binary, data, length);
    b->binaryLength = length;
    *status = TRANSFER_STATUS_SUCCESS;
    return CNXNAPI_NO_ERROR;
}

int mlcommunication_startBootloader(Instance *in)
{
    if (!in->board)
        return CNXNAPI_CONNECTION_ERROR;
    in->board->bootloader = 1;
    return CNXNAPI_NO_ERROR;
}

static int connection_status(int status)
{
    return status == CNXNAPI_NO_ERROR ? CONNECTION_SUCCESS : CONNECTION_FAILED;
}

Instance *ml_cnxn_createInstance(int conType)
{
    return mlcommunication_createInstance(0, conType);
}

void ml_cnxn_destroyInstance(Instance *in)
{
    mlcommunication_destroyInstance(in);
}

/* USB: param is "vid,pid,timeout" in decimal and port the board's port; Ethernet: param is the
 * board's IP and port a TCP port, never dialled. */
int ml_cnxn_openConnection(Instance *in, const char *param, int port)
{
    int vid = 0, pid = 0, timeout = 0;
    int fields = sscanf(param, "%d,%d,%d", &vid, &pid, &timeout);
    return connection_status(open_board(in, param, fields, port, vid, pid));
}

int ml_cnxn_closeConnection(Instance *in)
{
    return connection_status(mlcommunication_closeConnection(in));
}

int ml_cnxn_send(Instance *in, const unsigned char *data, int dataLength, int timeout)
{
    return connection_status(mlcommunication_send(in, data, dataLength, timeout));
}

int ml_cnxn_receive(Instance *in, unsigned char *data, int dataLength, int timeout, int *receiveLength)
{
    return connection_status(mlcommunication_receive(in, data, dataLength, timeout, receiveLength));
}

int ml_cnxn_get_all_devices_USB(UsbDevieInfo *devices, int *nDevices)
{
    return connection_status(mlcommunication_getAllUsbDevices(devices, nDevices));
}

int ml_cnxn_get_all_devices_SRL(CNX_SerialDevieInfo *devices, int *nDevices)
{
    load_boards();
    for (int i = 0; i < boardCount; i++) {
        memcpy(devices[i].deviceName, boards[i].usb.deviceName, sizeof devices[i].deviceName);
        devices[i].port = boards[i].usb.port;
    }
    *nDevices = boardCount;
    return CONNECTION_SUCCESS;
}
