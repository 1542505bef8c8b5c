/* Stands in for user32.dll's GetLastInputInfo: the time of the last keyboard or mouse input, taken
   from this machine's X server (the MIT-SCREEN-SAVER extension's idle time, through libXss), in the
   milliseconds of the monotonic clock that Environment.TickCount counts. */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

typedef struct {
    uint32_t cbSize;
    uint32_t dwTime;
} LASTINPUTINFO;

int GetLastInputInfo(LASTINPUTINFO *info)
{
    static Display *display;
    XScreenSaverInfo *saver;
    struct timespec now;
    int event, error, ok = 0;
    if (display == NULL)
        display = XOpenDisplay(NULL);
    if (display == NULL || !XScreenSaverQueryExtension(display, &event, &error))
        return 0;
    saver = XScreenSaverAllocInfo();
    if (saver != NULL && XScreenSaverQueryInfo(display, DefaultRootWindow(display), saver)) {
        clock_gettime(CLOCK_MONOTONIC, &now);
        info->dwTime = (uint32_t)((uint64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000 - saver->idle);
        ok = 1;
    }
    XFree(saver);
    return ok;
}
