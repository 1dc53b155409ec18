/* Stand-in for the Windows DLL Xinput9_1_0.dll that plays the Xbox gamepads off Windows.
   State file: named by XINPUT_STATE_FILE; line N is user index N:
   "PACKET BUTTONS LEFT_TRIGGER RIGHT_TRIGGER THUMB_LX THUMB_LY THUMB_RX THUMB_RY", BUTTONS the wButtons bits.
   No line (or no file): the gamepad is not connected. */
#include "state.h"

#define ERROR_SUCCESS 0
#define ERROR_DEVICE_NOT_CONNECTED 1167

typedef struct
{
    unsigned short wButtons;
    unsigned char bLeftTrigger, bRightTrigger;
    short sThumbLX, sThumbLY, sThumbRX, sThumbRY;
} XINPUT_GAMEPAD;
typedef struct { unsigned dwPacketNumber; XINPUT_GAMEPAD Gamepad; } XINPUT_STATE;

unsigned XInputGetState(unsigned userIndex, XINPUT_STATE *state)
{
    long s[8];

    if (!readState("XINPUT_STATE_FILE", userIndex, s, 8))
        return ERROR_DEVICE_NOT_CONNECTED;
    state->dwPacketNumber = s[0];
    state->Gamepad.wButtons = s[1];
    state->Gamepad.bLeftTrigger = s[2];
    state->Gamepad.bRightTrigger = s[3];
    state->Gamepad.sThumbLX = s[4];
    state->Gamepad.sThumbLY = s[5];
    state->Gamepad.sThumbRX = s[6];
    state->Gamepad.sThumbRY = s[7];
    return ERROR_SUCCESS;
}
