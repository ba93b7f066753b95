/*
 * Stand-in for the Windows device APIs TelleNo calls (setupapi.dll, winusb.dll, kernel32.dll),
 * mapped in their place by the <dllmap> lines of TelleNo's config file under Mono. It plays one
 * device: the USB-PD docking board (VID 0613, PID 9909) behind the WinUSB interface GUID
 * {88bae032-5a81-49f0-bc3d-a4ff138216d6}, with one bulk OUT pipe (0x01) and one bulk IN pipe
 * (0x81). Each packet written to the board is answered by one reply packet whose first byte
 * echoes the command. Mono reads errno as the last Win32 error (SetLastError = true).
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

typedef int BOOL;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct
{
    uint8_t bLength, bDescriptorType, bInterfaceNumber, bAlternateSetting, bNumEndpoints,
        bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol, iInterface;
} USB_INTERFACE_DESCRIPTOR;
typedef struct { int32_t PipeType; uint8_t PipeId; uint16_t MaximumPacketSize; uint8_t Interval; } WINUSB_PIPE_INFORMATION;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_SEM_TIMEOUT 121
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define DIGCF_PRESENT 0x02
#define DIGCF_DEVICEINTERFACE 0x10
#define PIPE_TRANSFER_TIMEOUT 0x03
#define DEVICE_SPEED 0x01
#define LOW_SPEED 0x01 /* the board is a full-speed device: WinUSB reports it as LowSpeed */
#define PIPE_OUT 0x01
#define PIPE_IN 0x81
#define PACKET 64

/* Board commands (first byte of each packet). */
#define GET_BUTTON_STATUS 0x81
#define READ_STATUS 0x82
#define READ_USBPD_RESET_VER 0x83
#define READ_USBPD_BL_VER 0x84
#define BOOT_LOAD_START 0x03
#define BOOT_LOAD_SEND_DATALO 0x04
#define BOOT_LOAD_COMPLETE 0x05

/* Bootloader status byte. */
#define BL_OK 0x00
#define BL_CHECKSUM 0x01
#define BL_SEQUENCE 0x02
#define BL_NOT_ERASED 0x03
#define BL_NO_END 0x04

static const GUID board_guid = { 0x88bae032, 0x5a81, 0x49f0, { 0xbc, 0x3d, 0xa4, 0xff, 0x13, 0x82, 0x16, 0xd6 } };
static const char board_path[] = "\\\\?\\usb#vid_0613&pid_9909#5&2c4e3a1b&0&2#{88bae032-5a81-49f0-bc3d-a4ff138216d6}";

static struct
{
    pthread_mutex_t lock;
    pthread_cond_t replied;
    uint8_t reply[PACKET];
    int reply_ready;
    uint32_t read_timeout_ms;      /* PIPE_TRANSFER_TIMEOUT of the IN pipe; 0 waits for ever */
    uint8_t led1, led2;            /* LED/control state set by the ReadStatus packet */
    uint8_t buttons;               /* 0x40 power, 0x20 cancel, 0x10 info; 1 = released */
    int erased, next_sequence, end_seen;
    uint8_t bl_status;
} board = { PTHREAD_MUTEX_INITIALIZER, PTHREAD_COND_INITIALIZER, { 0 }, 0, 0, 0, 0, 0x70, 0, 0, 0, BL_OK };

/* The device-information set: whether it holds the board's interface. */
typedef struct { int has_board; } DEVICE_INFO_SET;

/* Handles given out: the opened device file, and its WinUSB interface. */
static int device_file, winusb_interface;

static BOOL fail(int error)
{
    errno = error;
    return 0;
}

/* setupapi.dll */

void *SetupDiGetClassDevs(const GUID *guid, const char *enumerator, void *parent, uint32_t flags)
{
    DEVICE_INFO_SET *set = calloc(1, sizeof *set);
    set->has_board = guid && !memcmp(guid, &board_guid, sizeof board_guid)
        && (flags & (DIGCF_PRESENT | DIGCF_DEVICEINTERFACE)) == (DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
    return set;
}

BOOL SetupDiEnumDeviceInterfaces(DEVICE_INFO_SET *set, void *device_info, const GUID *guid, uint32_t index,
    SP_DEVICE_INTERFACE_DATA *data)
{
    if (!set->has_board || index != 0 || memcmp(guid, &board_guid, sizeof board_guid))
        return fail(ERROR_NO_MORE_ITEMS);
    data->InterfaceClassGuid = board_guid;
    data->Flags = 1; /* SPINT_ACTIVE */
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetail(DEVICE_INFO_SET *set, SP_DEVICE_INTERFACE_DATA *data, void *detail,
    uint32_t size, uint32_t *required, void *device_info)
{
    uint32_t needed = sizeof(uint32_t) + sizeof board_path;
    if (required)
        *required = needed;
    if (!detail || size < needed)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    memcpy((char *)detail + sizeof(uint32_t), board_path, sizeof board_path);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(DEVICE_INFO_SET *set)
{
    free(set);
    return 1;
}

/* kernel32.dll */

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
    uint32_t flags, void *template_file)
{
    if (strcasecmp(name, board_path))
    {
        errno = ERROR_FILE_NOT_FOUND;
        return (void *)(intptr_t)-1;
    }
    return &device_file;
}

/* winusb.dll */

BOOL WinUsb_Initialize(void *device, void **interface)
{
    if (device != &device_file)
        return fail(ERROR_INVALID_HANDLE);
    *interface = &winusb_interface;
    return 1;
}

BOOL WinUsb_Free(void *interface)
{
    return interface == &winusb_interface ? 1 : fail(ERROR_INVALID_HANDLE);
}

BOOL WinUsb_QueryInterfaceSettings(void *interface, uint8_t alternate, USB_INTERFACE_DESCRIPTOR *descriptor)
{
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (alternate != 0)
        return fail(ERROR_NO_MORE_ITEMS);
    *descriptor = (USB_INTERFACE_DESCRIPTOR){ 9, 4, 0, 0, 2, 0xff, 0, 0, 0 };
    return 1;
}

BOOL WinUsb_QueryPipe(void *interface, uint8_t alternate, uint8_t index, WINUSB_PIPE_INFORMATION *pipe)
{
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (alternate != 0 || index > 1)
        return fail(ERROR_NO_MORE_ITEMS);
    *pipe = (WINUSB_PIPE_INFORMATION){ 2 /* UsbdPipeTypeBulk */, index ? PIPE_IN : PIPE_OUT, PACKET, 0 };
    return 1;
}

BOOL WinUsb_SetPipePolicy(void *interface, uint8_t pipe, uint32_t policy, uint32_t length, void *value)
{
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (policy == PIPE_TRANSFER_TIMEOUT && pipe == PIPE_IN && length == sizeof(uint32_t))
        memcpy(&board.read_timeout_ms, value, sizeof(uint32_t));
    return 1;
}

BOOL WinUsb_QueryDeviceInformation(void *interface, uint32_t type, uint32_t *length, void *buffer)
{
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (type != DEVICE_SPEED || *length < 1)
        return fail(ERROR_INVALID_PARAMETER);
    *(uint8_t *)buffer = LOW_SPEED;
    *length = 1;
    return 1;
}

/* Checks one Intel-hex line (count, address, type, data, checksum) against the bootloader state. */
static uint8_t hex_line(const uint8_t *packet, uint32_t length)
{
    const uint8_t *line = packet + 3;
    int sequence = (packet[1] << 8) | packet[2];
    uint8_t sum = 0;
    if (!board.erased)
        return BL_NOT_ERASED;
    if (sequence != board.next_sequence)
        return BL_SEQUENCE;
    if (length < 8 || length < 3u + 5 + line[0])
        return BL_CHECKSUM;
    for (int i = 0; i < 5 + line[0]; i++)
        sum += line[i];
    if (sum != 0)
        return BL_CHECKSUM;
    board.next_sequence++;
    if (line[3] == 0x01)
        board.end_seen = 1;
    return BL_OK;
}

/* The board's firmware: acts on one packet and makes its reply. */
static void command(const uint8_t *packet, uint32_t length, uint8_t *reply)
{
    reply[0] = packet[0];
    switch (packet[0])
    {
    case READ_STATUS:
        if (length >= 3)
        {
            board.led1 = packet[1];
            board.led2 = packet[2];
        }
        reply[1] = board.led1;
        reply[2] = board.led2;
        break;
    case GET_BUTTON_STATUS:
        reply[2] = board.buttons;
        break;
    case READ_USBPD_RESET_VER:
        memcpy(reply + 1, "1.04", 4);
        break;
    case READ_USBPD_BL_VER:
        reply[1] = 0x01;
        reply[2] = 0x02;
        reply[3] = board.bl_status;
        break;
    case BOOT_LOAD_START:
        board.erased = 1;
        board.next_sequence = board.end_seen = 0;
        reply[3] = board.bl_status = BL_OK;
        break;
    case BOOT_LOAD_SEND_DATALO:
        reply[1] = length > 1 ? packet[1] : 0;
        reply[2] = length > 2 ? packet[2] : 0;
        reply[3] = board.bl_status = hex_line(packet, length);
        break;
    case BOOT_LOAD_COMPLETE:
        reply[1] = board.bl_status = !board.erased ? BL_NOT_ERASED : board.end_seen ? BL_OK : BL_NO_END;
        board.erased = 0;
        break;
    }
}

BOOL WinUsb_WritePipe(void *interface, uint8_t pipe, const uint8_t *buffer, uint32_t length, uint32_t *transferred,
    void *overlapped)
{
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (pipe != PIPE_OUT || length == 0)
        return fail(ERROR_INVALID_PARAMETER);
    pthread_mutex_lock(&board.lock);
    memset(board.reply, 0, PACKET);
    command(buffer, length, board.reply);
    board.reply_ready = 1;
    pthread_cond_broadcast(&board.replied);
    pthread_mutex_unlock(&board.lock);
    *transferred = length;
    return 1;
}

BOOL WinUsb_ReadPipe(void *interface, uint8_t pipe, uint8_t *buffer, uint32_t length, uint32_t *transferred,
    void *overlapped)
{
    struct timespec deadline;
    int waited = 0;
    if (interface != &winusb_interface)
        return fail(ERROR_INVALID_HANDLE);
    if (pipe != PIPE_IN)
        return fail(ERROR_INVALID_PARAMETER);
    clock_gettime(CLOCK_REALTIME, &deadline);
    deadline.tv_sec += board.read_timeout_ms / 1000;
    deadline.tv_nsec += (board.read_timeout_ms % 1000) * 1000000L;
    if (deadline.tv_nsec >= 1000000000L)
    {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000L;
    }
    pthread_mutex_lock(&board.lock);
    while (!board.reply_ready && waited == 0)
        waited = board.read_timeout_ms ? pthread_cond_timedwait(&board.replied, &board.lock, &deadline)
                                       : pthread_cond_wait(&board.replied, &board.lock);
    if (!board.reply_ready)
    {
        pthread_mutex_unlock(&board.lock);
        *transferred = 0;
        return fail(ERROR_SEM_TIMEOUT);
    }
    *transferred = length < PACKET ? length : PACKET;
    memcpy(buffer, board.reply, *transferred);
    board.reply_ready = 0;
    pthread_mutex_unlock(&board.lock);
    return 1;
}
