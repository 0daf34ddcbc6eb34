/*
 * Stand-in for coredll.dll and aygshell.dll, the Windows CE system and shell libraries that the
 * program's Utility class (PriteLor Handheld/Utility.cs) calls. There is no Windows CE shell on the
 * desktop: no taskbar, Start icon or input panel button to hide, and no CE window to move. This
 * library lets those calls run under Mono (PriteLor.exe.config maps both names to it with dllmap):
 * GetForegroundWindow returns no window (0), GetWindowRect gives an empty rectangle, and
 * SHFullScreen, SetWindowPos and ShowWindow change nothing and report success.
 * Built by PriteLor/PriteLor.csproj with gcc into the program's folder as libcoredll.so.
 */
#include <stdint.h>

typedef struct { int32_t x, y, width, height; } Rect;

void *GetForegroundWindow(void) { return 0; }

int32_t GetWindowRect(void *hwnd, Rect *rect)
{
    (void)hwnd;
    rect->x = rect->y = rect->width = rect->height = 0;
    return 1;
}

int32_t SHFullScreen(void *hwnd, int32_t state) { (void)hwnd; (void)state; return 1; }

int32_t SetWindowPos(void *hwnd, void *after, int32_t x, int32_t y, int32_t cx, int32_t cy, int32_t flags)
{
    (void)hwnd; (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    return 1;
}

int32_t ShowWindow(void *hwnd, int32_t cmd) { (void)hwnd; (void)cmd; return 1; }
