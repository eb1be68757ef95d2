/*
 * Turns wheel movement anywhere on the desktop into MouseWheel events. The first subscriber
 * installs a global low-level mouse hook and the last one to leave removes it. The hook callback
 * decodes each wheel message into a MouseEventExtArgs, raises the event with a null sender, and
 * stops the message when a handler set Handled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Main
{
    /// <summary>
    /// Reports the mouse wheel anywhere on the screen through a low-level mouse hook, which is
    /// installed only while MouseWheel has handlers.
    /// </summary>
    static class MouseWheelHooker
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEWHEEL = 0x20A;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private static IntPtr hook;
        // Held here while installed, so the collector doesn't free the delegate Windows calls.
        private static HookProc hookProc;
        private static event MouseEventHandler mouseWheel;

        internal static event MouseEventHandler MouseWheel
        {
            add
            {
                if (mouseWheel == null)
                {
                    hookProc = HookCallback;
                    // A thread id of 0 makes the hook global. Windows calls it on the installing
                    // thread, which therefore needs a running message loop.
                    hook = SetWindowsHookEx(WH_MOUSE_LL, hookProc, Marshal.GetHINSTANCE(typeof(MouseWheelHooker).Module), 0);
                }
                mouseWheel += value;
            }
            remove
            {
                mouseWheel -= value;
                // A set hookProc shows that a hook is installed, so removing a handler when none
                // is hooked unhooks nothing.
                if (mouseWheel == null && hookProc != null)
                {
                    UnhookWindowsHookEx(hook);
                    hook = IntPtr.Zero;
                    hookProc = null;
                }
            }
        }

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Windows requires a negative nCode to be passed on without processing.
            if (nCode >= 0 && wParam.ToInt32() == WM_MOUSEWHEEL && mouseWheel != null)
            {
                // A MouseData of 0x00780000 gives a delta of 120, one notch away from the user,
                // and 0xFF880000 gives -120.
                MouseLLHookStruct data = (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct));
                // The wheel delta is the signed high word of MouseData.
                MouseEventExtArgs e = new MouseEventExtArgs(MouseButtons.None, 0, data.Point.X, data.Point.Y, (short)(data.MouseData >> 16));
                mouseWheel(null, e);
                // A nonzero return ends the message here, so neither later hooks nor the window
                // under the pointer receive it.
                if (e.Handled)
                    return (IntPtr)1;
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }
    }
}
