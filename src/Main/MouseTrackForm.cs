using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Wellara.FeedViewer.Main
{
    /// <summary>
    /// Repairs problems with MouseEnter, MouseLeave, and MouseHover when they occur in a non-client area,
    /// such as when a caption bar, scroll bar, or toolbar obscures a portion of the form.
    /// </summary>
    public class MouseTrackForm : Form
    {
        /// <summary>
        /// With this enum, you can specify in which way the mouse moved or left the control.
        /// </summary>
        protected enum Mouse
        {
            Enter,
            Leave
        }

        private const int WM_NCMOUSEMOVE = 0xA0;
        private const int WM_NCMOUSELEAVE = 0x2A2;
        private const int WM_MOUSELEAVE = 0x2A3;

        #region Dll Imports

        [DllImport("user32.dll", EntryPoint = "TrackMouseEvent", SetLastError = true)]
        private static extern Int32 TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

        private const Int32 TME_HOVER = 0x00000001;
        private const Int32 TME_LEAVE = 0x00000002;

        private const int TME_NONCLIENT = 0x00000010;

        private struct TRACKMOUSEEVENT
        {
            public Int32 cbSize;
            public Int32 dwFlags;
            public IntPtr hwndTrack;
            public Int32 dwHoverTime;
        }

        private struct POINTSTRUCT
        {
            public Int32 x;
            public Int32 y;
            public POINTSTRUCT(Point fromPoint)
            {
                this.x = fromPoint.X;
                this.y = fromPoint.Y;
            }
        }

        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr WindowFromPoint(POINTSTRUCT lpPoint);

        [DllImport("user32.dll", EntryPoint = "IsChild")]
        private static extern bool IsChildWindow(IntPtr hWndParent, IntPtr hwnd);

        #endregion

        private Timer timer;
        private Boolean trackingNC;

        /// <summary>
        /// Create a new MouseTrackForm.
        /// </summary>
        public MouseTrackForm()
        {
            timer = new Timer();
            timer.Interval = 250;
            timer.Tick += new EventHandler(this.timer_Tick);

            this.ControlAdded += new ControlEventHandler(this.MouseTrackForm_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(this.MouseTrackForm_ControlRemoved);

            this.MouseEnter += new EventHandler(this.MouseTrackForm_MouseEnter);
            this.MouseLeave += new EventHandler(this.MouseTrackForm_MouseLeave);

            this.Deactivate += new EventHandler(this.MouseTrackForm_Deactivate);
        }

        /// <summary>
        /// While the cursor is inside, this polls every 250 ms and reports a leave once the cursor
        /// is outside the bounds, even if no MouseLeave or WM_NCMOUSELEAVE arrived.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (IsCursorOutside)
            {
                this.Entered = false;
                this.OnMouseMove(Mouse.Leave, sender, e); 
            }
        }

        /// <summary>
        /// Losing activation is one more chance to notice the cursor has left, using the same
        /// bounds test as MouseLeave.
        /// </summary>
        private void MouseTrackForm_Deactivate(object sender, EventArgs e)
        {
            if (this.Entered)
            {
                if (IsCursorOutside)
                {
                    this.Entered = false;
                    this.OnMouseMove(Mouse.Leave, sender, e);
                }
            }
        }

        /// <summary>
        /// In our handler for the ControlAdded, we simply add our own handler methods 
        /// to the Control's MouseEnter and MouseLeave events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseTrackForm_ControlAdded(object sender, ControlEventArgs e)
        {
            Control control = e.Control;
            control.MouseEnter += new EventHandler(this.MouseTrackForm_MouseEnter);
            control.MouseLeave += new EventHandler(this.MouseTrackForm_MouseLeave);
            
        }

        /// <summary>
        /// In ControlRemoved, the setup from ControlAdded is removed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseTrackForm_ControlRemoved(object sender, ControlEventArgs e)
        {
            Control control = e.Control;
            control.MouseEnter -= new EventHandler(this.MouseTrackForm_MouseEnter);
            control.MouseLeave -= new EventHandler(this.MouseTrackForm_MouseLeave);
        }

        /// <summary>
        /// Enter is reported only on the change from outside to inside, so entering several child
        /// controls in turn raises it once.
        /// </summary>
        private void MouseTrackForm_MouseEnter(object sender, EventArgs e)
        {
            if (!this.Entered)
            {
                this.Entered = true;
                this.OnMouseMove(Mouse.Enter, sender, e);
            }
        }

        /// <summary>
        /// The form raises MouseLeave when the cursor moves onto one of its child controls, so a
        /// leave is reported only once the cursor is really outside the bounds. Otherwise the timer
        /// reports it later.
        /// </summary>
        private void MouseTrackForm_MouseLeave(object sender, EventArgs e)
        {
            if (this.Entered)
            {
                if (IsCursorOutside)
                {
                    this.Entered = false;
                    this.OnMouseMove(Mouse.Leave, sender, e);
                }
            }
        }

        /// <summary>
        /// Called when the mouse enters or leaves the form. Override to react to it.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnMouseMove(Mouse direction, Object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Overridden to track mouse movement in the non-client area.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_NCMOUSEMOVE:
                    {
                        // This flag makes the enter path run once per visit to the non-client area
                        // rather than on every WM_NCMOUSEMOVE.
                        if (trackingNC == false)
                        {
                            //track non-client mouse movement, to receive WM_NCMOUSELEAVE message
                            TrackNonClientMouse();
                            //wm_nomousehover doesn't get raised for a form's non-client area, 
                            //so when we enter the NC area we have to call these non-client
                            //methods manually
                            this.MouseTrackForm_MouseEnter(this, EventArgs.Empty);                            
                        }
                        break;
                    }
                case WM_NCMOUSELEAVE:
                    {
                        // Clearing the flag lets the next non-client move start tracking again.
                        trackingNC = false;
                        //when user leaves the NC area raise the non-client MouseLeave event
                        this.MouseTrackForm_MouseLeave(this, EventArgs.Empty);
                        break;
                    }
            }
            // Every message, including the two handled above, still goes to the base form so its
            // normal processing is kept.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Prepares tracking of mouse movement over this Form.
        /// </summary>
        private void TrackNonClientMouse()
        {
            this.trackingNC = true;
            TRACKMOUSEEVENT tme = new TRACKMOUSEEVENT();

            // cbSize must be the marshalled size of the struct, not a managed size.
            tme.cbSize = Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
            tme.dwFlags = TME_LEAVE | TME_HOVER | TME_NONCLIENT;
            tme.dwHoverTime = 100;
            tme.hwndTrack = this.Handle;
            TrackMouseEvent(ref tme);
        }

        /// <summary>
        /// The timer's Enabled flag is the only record of whether the cursor is inside, so
        /// reporting an enter also starts the polling timer and reporting a leave stops it.
        /// </summary>
        private Boolean Entered
        {
            get
            {
                return this.timer.Enabled;
            }
            set
            {
                this.timer.Enabled = value;
            }
        }

        /// <summary>
        /// Compares screen coordinates against the form's bounds, and the edges themselves count as
        /// inside. With Left 100 and Right 500, X 520 is still inside and X 525 is outside.
        /// </summary>
        protected Boolean IsCursorOutside
        {
            get
            {
                return	((Cursor.Position.Y < this.Top) || 
						(Cursor.Position.Y > this.Bottom) || 
						(Cursor.Position.X < this.Left) || 
						(Cursor.Position.X > (this.Right + 24)));
            }
        }
    }
}
