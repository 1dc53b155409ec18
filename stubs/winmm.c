/* Stand-in for the Windows DLL winmm.dll (its joystick API) that plays the joysticks off Windows.
   State file: named by WINMM_STATE_FILE; line N is joystick id N: "X Y Z R U V BUTTONS", the positions
   0..65535 and the button bits. No line (or no file): the joystick is unplugged. */
#include <string.h>
#include "state.h"

#define JOYERR_NOERROR 0
#define JOYERR_UNPLUGGED 167
#define NUM_DEVS 16

typedef struct { unsigned wXpos, wYpos, wZpos, wButtons; } JOYINFO;
typedef struct
{
    unsigned dwSize, dwFlags, dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos, dwButtons;
    unsigned dwButtonNumber, dwPOV, dwReserved1, dwReserved2;
} JOYINFOEX;
typedef struct
{
    unsigned short wMid, wPid;
    char szPname[32];
    int wXmin, wXmax, wYmin, wYmax, wZmin, wZmax, wNumButtons, wPeriodMin, wPeriodMax;
    int wRmin, wRmax, wUmin, wUmax, wVmin, wVmax, wCaps, wMaxAxes, wNumAxes, wMaxButtons;
    char szRegKey[32];
    char szOEMVxD[260];
} JOYCAPS;

/* how many joysticks the driver supports, as on Windows */
unsigned joyGetNumDevs(void)
{
    return NUM_DEVS;
}

int joyGetPosEx(unsigned id, JOYINFOEX *info)
{
    long s[7];

    if (!readState("WINMM_STATE_FILE", id, s, 7))
        return JOYERR_UNPLUGGED;
    info->dwXpos = s[0];
    info->dwYpos = s[1];
    info->dwZpos = s[2];
    info->dwRpos = s[3];
    info->dwUpos = s[4];
    info->dwVpos = s[5];
    info->dwButtons = s[6];
    return JOYERR_NOERROR;
}

int joyGetPos(unsigned id, JOYINFO *info)
{
    JOYINFOEX ex;
    int result = joyGetPosEx(id, &ex);

    if (result == JOYERR_NOERROR)
    {
        info->wXpos = ex.dwXpos;
        info->wYpos = ex.dwYpos;
        info->wZpos = ex.dwZpos;
        info->wButtons = ex.dwButtons;
    }
    return result;
}

int joyGetDevCaps(unsigned id, JOYCAPS *caps, int size)
{
    memset(caps, 0, size);
    strcpy(caps->szPname, "winmm stand-in joystick");
    caps->wXmax = caps->wYmax = caps->wZmax = caps->wRmax = caps->wUmax = caps->wVmax = 65535;
    caps->wNumButtons = caps->wMaxButtons = 32;
    caps->wNumAxes = caps->wMaxAxes = 6;
    caps->wCaps = 0x000F; /* HasZ | HasR | HasU | HasV */
    return JOYERR_NOERROR;
}
