/*
 * Exercises Main's side menu and MouseWheelHooker through the reflection helpers in MainTests. The
 * first test presses rows at fixed y positions of the menu and checks in turn opening preferences,
 * dragging, minimising to the tray and closing. The second shows a headline's full view and passes
 * synthetic wheel messages straight to the hook callback. It checks that a turn steps headlines
 * only when the pointer is over the gadget, and that leaving the reader releases the hook.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Wellara.FeedViewer.Main;
using Xunit;

namespace Wellara.FeedViewer.Tests
{
    /// <summary>
    /// The side menu as Main opens it beside the gadget: a press on each row of its image strip;
    /// and the wheel hook that a headline's full view holds.
    /// </summary>
    public class SideMenuTests
    {
        /// <summary>
        /// Sends a left-button press at x=10 and the given y to OnMouseDown; x stays 10 for every
        /// row.
        /// </summary>
        static void Press(Main.Menu menu, int y)
        {
            MainTests.Call(menu, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, y, 0));
        }

        [Fact]
        public void RowsOpenOptionsMinimiseAndClose()
        {
            MainTests.Prepare();
            // The tray icon is off at the start, yet the minimise row below is expected to show
            // it.
            Settings.Instance.ShowTrayIcon = false;
            // An opacity set before any bitmap waits for one.
            using (var form = new PerPixelAlphaForm())
                typeof(PerPixelAlphaForm).GetProperty("Opacity", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, (byte)255);
            using (var main = MainTests.Open())
            {
                var menu = MainTests.Field<Main.Menu>(main, "menu");
                var tray = MainTests.Field<NotifyIcon>(main, "tray");
                Assert.True(menu.Visible);
                // The menu sits 3 pixels right of main's right edge.
                Assert.Equal(main.Right + 3, menu.Left);

                Press(menu, 50);
                Assert.True(MainTests.Field<Form>(main, "preferences").Visible);
                // The drag row hands the press to the system move loop, which the stand-in ends at once.
                Press(menu, 70);

                // Hovering fades the menu in; the next press waits for full opacity, 255.
                MainTests.Call(menu, typeof(Control), "OnMouseHover", EventArgs.Empty);
                TestHost.WaitFor(() => MainTests.Field<byte>(menu, "opacity") == 255);
                // The y=30 row fades the menu out to 0 and hides main, which ends minimised with
                // the tray icon visible.
                Press(menu, 30);
                TestHost.WaitFor(() => MainTests.Field<byte>(menu, "opacity") == 0 && !main.Visible);
                Assert.Equal(FormWindowState.Minimized, main.WindowState);
                Assert.True(tray.Visible);

                // The y=10 row disposes the menu at once and main later, so only main is waited
                // for.
                Press(menu, 10);
                Assert.True(menu.IsDisposed);
                TestHost.WaitFor(() => main.IsDisposed);
            }
        }

        /// <summary>
        /// With no args, reads the private static field of that name on MouseWheelHooker.
        /// Otherwise, invokes the private static method of that name with args.
        /// </summary>
        static object Hooker(string name, params object[] args)
        {
            var member = typeof(MouseWheelHooker);
            return args.Length == 0 ? member.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)
                : member.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }

        // The stand-in never calls the hook back, so the test passes it what Windows would.
        static IntPtr Wheel(Point point, int delta)
        {
            // Builds the struct in unmanaged memory with delta in the upper 16 bits of MouseData.
            // It calls HookCallback with code 0 and the given message, and frees the memory even
            // if the call throws.
            var data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MouseLLHookStruct)));
            Marshal.StructureToPtr(new MouseLLHookStruct { Point = point, MouseData = delta << 16 }, data, false);
            try { return (IntPtr)Hooker("HookCallback", 0, (IntPtr)0x20A, data); }
            finally { Marshal.FreeHGlobal(data); }
        }

        [Fact]
        public void FullViewHoldsTheWheelHookWhichStepsHeadlinesOverTheGadgetOnly()
        {
            var site = TestHost.Serve("wheel.xml", TestHost.Rss("Wheel", "http://wheel.example/", "one", "two", "three"));
            using (var main = MainTests.Start(null, new Uri(site + "wheel.xml")))
            {
                var reader = MainTests.Field<Display>(main, "display").Reader;
                TestHost.WaitFor(() => reader.Visible && Inbox.Instance.Count == 3);
                MainTests.Call(reader, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
                // Moving over the reader installs the hook, seen as a non-zero hook handle.
                Assert.NotEqual(IntPtr.Zero, (IntPtr)Hooker("hook"));
                var full = MainTests.Field<Main.Label>(reader, "viewFull");
                var shown = full.Headline;

                // A turn 50 pixels left of the gadget returns zero and leaves the headline alone.
                // Inside the gadget the callback returns 1 and the full view moves to another
                // headline.
                Assert.Equal(IntPtr.Zero, Wheel(new Point(main.Left - 50, main.Top), -120));
                Assert.Same(shown, full.Headline);
                Assert.Equal((IntPtr)1, Wheel(new Point(main.Left + 10, main.Top + 10), -120));
                Assert.NotSame(shown, full.Headline);

                // Leaving the reader removes the hook again, so its handle is zero.
                MainTests.Call(reader, typeof(Control), "OnMouseLeave", EventArgs.Empty);
                Assert.Equal(IntPtr.Zero, (IntPtr)Hooker("hook"));
            }
        }
    }
}
