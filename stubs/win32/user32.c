/* Stands in for Windows' user32.dll and gdi32.dll: the calls that Win32, MouseWheelHooker,
   MouseMoveForm and MouseTrackForm make. Built by src/FeedViewer.csproj into libuser32.so
   beside FeedViewer.exe; its .exe.config maps gdi32.dll here. Handles are real allocations,
   nothing is drawn, and a hook is kept but never called back. */
#include <stdlib.h>
#include <dlfcn.h>

typedef struct { void *selected; } DC;
typedef struct { int id; void *proc; } HOOK;
static int stock_bitmap;

static DC *new_dc(void)
{
    DC *dc = malloc(sizeof(DC));
    dc->selected = &stock_bitmap;
    return dc;
}

void *GetDC(void *hwnd) { return new_dc(); }
int ReleaseDC(void *hwnd, void *hdc) { free(hdc); return hdc != NULL; }
void *CreateCompatibleDC(void *hdc) { return new_dc(); }
int DeleteDC(void *hdc) { free(hdc); return hdc != NULL; }

void *SelectObject(void *hdc, void *obj)
{
    DC *dc = hdc;
    void *old;
    if (!dc || !obj)
        return NULL;
    old = dc->selected;
    dc->selected = obj;
    return old;
}

/* Under Mono a bitmap handle (Bitmap.GetHbitmap) is a libgdiplus image, so it is freed there. */
int DeleteObject(void *obj)
{
    static int (*dispose)(void *);
    if (!dispose)
    {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        dispose = dlsym(gdiplus, "GdipDisposeImage");
    }
    return obj && obj != &stock_bitmap && dispose(obj) == 0;
}

typedef struct { int x, y; } POINT;
typedef struct { int cx, cy; } SIZE;

/* ULW_ALPHA blends the source DC's bitmap, so it needs one selected and a real size. */
int UpdateLayeredWindow(void *hwnd, void *hdcDst, POINT *pptDst, SIZE *psize, void *hdcSrc,
                        POINT *pptSrc, unsigned crKey, void *pblend, unsigned dwFlags)
{
    if (!hwnd || (dwFlags & 2 && (!hdcSrc || ((DC *)hdcSrc)->selected == &stock_bitmap || !pblend)))
        return 0;
    return !psize || (psize->cx > 0 && psize->cy > 0);
}

void *SetWindowsHookEx(int idHook, void *lpfn, void *hmod, unsigned dwThreadId)
{
    HOOK *hook;
    if (!lpfn)
        return NULL;
    hook = malloc(sizeof(HOOK));
    hook->id = idHook;
    hook->proc = lpfn;
    return hook;
}

int UnhookWindowsHookEx(void *hhk) { free(hhk); return hhk != NULL; }

/* No other hook is in the chain, so nothing handles the message further. */
long CallNextHookEx(void *hhk, int nCode, unsigned long wParam, long lParam) { return 0; }

long SendMessage(void *hwnd, unsigned msg, unsigned long wParam, long lParam) { return 0; }
int ReleaseCapture(void) { return 1; }
int TrackMouseEvent(void *lpEventTrack) { return lpEventTrack != NULL; }
