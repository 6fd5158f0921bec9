/* Stand-in for user32.dll's GetLastInputInfo (the inactivity add-in of IXRIRIX.Addins.Windows) under Mono: the last input is the X server's
   (DISPLAY) last keyboard or mouse event, from its screen-saver extension's idle time, on Mono's Environment.TickCount clock.
   Also the window calls that bring Act! to the front (Daldevan.Act.Plugin, CrmAddin.Act): every window is shown normally, not minimised. */
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

typedef struct { unsigned int cbSize; unsigned int dwTime; } LASTINPUTINFO;

int GetLastInputInfo(LASTINPUTINFO *plii)
{
    static Display *display;
    static XScreenSaverInfo *info;
    struct timespec now;
    if (plii == NULL || plii->cbSize != sizeof(LASTINPUTINFO))
        return 0;
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    if (info == NULL)
        info = XScreenSaverAllocInfo();
    if (!XScreenSaverQueryInfo(display, DefaultRootWindow(display), info))
        return 0;
    clock_gettime(CLOCK_MONOTONIC_COARSE, &now);
    plii->dwTime = (unsigned int)(now.tv_sec * 1000 + now.tv_nsec / 1000000 - info->idle);
    return 1;
}

typedef struct { unsigned int length, flags, showCmd; int rest[8]; } WINDOWPLACEMENT;

int GetWindowPlacement(void *hWnd, WINDOWPLACEMENT *placement)
{
    placement->flags = 0;
    placement->showCmd = 1; /* SW_SHOWNORMAL */
    return 1;
}

int IsIconic(void *hWnd)
{
    return 0;
}

int SetForegroundWindow(void *hWnd)
{
    return 1;
}
