/*
 * Shows a small borderless menu strip, drawn from per-pixel-alpha bitmaps and docked 3 pixels to
 * the right of a Main window, so that moving either window moves the other. Hovering fades it in
 * on a 25 ms timer. Leaving starts a 500 ms one-shot timer, and its tick fades the menu out unless
 * the cursor came back. The mouse's vertical position picks one of three rows to highlight or
 * click, and the area below them drags the window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Wellara.FeedViewer.Properties;

namespace Wellara.FeedViewer.Main
{
    class Menu : MouseMoveForm
    {
        const int space = 3;
        internal event Action Options;
        internal event Action Minimalize;
        Main main;
        System.Windows.Forms.Timer timerFade = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer timerClose = new System.Windows.Forms.Timer();

        /// <summary>
        /// Fade direction read by timerFade_Tick: 1 raises Opacity and -1 lowers it, and every path
        /// that starts timerFade sets it first.
        /// </summary>
        int spin = 1;
        
        internal Menu()
        {
            ShowInTaskbar = false;
              MaximizeBox = false;
            MinimizeBox = false;

            timerFade.Interval = 25;
            timerFade.Tick += new EventHandler(timerFade_Tick);

            timerClose.Interval = 500;
            timerClose.Tick += new EventHandler(timerClose_Tick);


            Load += new EventHandler(Menu_Load);

            SetBitmap(Resources.menu);
      
            MouseHover += new EventHandler(Menu_MouseHover);
            MouseDown += new MouseEventHandler(Menu_MouseDown);
            MouseMove += new MouseEventHandler(Menu_MouseMove);
            MouseLeave += new EventHandler(Menu_MouseLeave);


        }

        /// <summary>
        /// Marks the cursor as inside and swaps in the bitmap that highlights the row under it; y
        /// 41 and 62 fall between rows and show the plain bitmap.
        /// </summary>
        void Menu_MouseMove(object sender, MouseEventArgs e)
        {
            cursorIn = true;
            if (e.Y <= 20)
                SetBitmap(Resources.menu1);
            else if (e.Y >= 21 && e.Y <= 40)
                SetBitmap(Resources.menu2);
            else if (e.Y >= 42 && e.Y <= 61)
                SetBitmap(Resources.menu3);
            else
                SetBitmap(Resources.menu);
        }

        /// <summary>
        /// The row bands match Menu_MouseMove: 0–20 closes, 21–40 minimizes, 42–61 raises Options,
        /// and 63 or more starts a drag, while a click at y 41 or 62 does nothing.
        /// </summary>
        void Menu_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Y <= 20)
            {
                timerFade.Stop();
                timerClose.Stop();
                Close();
            }
            else if (e.Y >= 21 && e.Y <= 40)
            {
                // Fades out with the close timer stopped; minimalized then keeps Menu_MouseHover
                // from fading back in until the fade reaches zero.
                spin = -1;
                timerFade.Start();
                timerClose.Stop();
                if (Minimalize != null)
                    Minimalize();
                minimalized = true;
            }
            else if (e.Y >= 42 && e.Y <= 61)
            {
                if (Options != null)
                    Options();
            }
            else if (e.Y >= 63)
                OnWindowMove(e);
        }

        /// <summary>
        /// Move is subscribed only after main is assigned, because Menu_Move dereferences main.
        /// </summary>
        internal Menu(Main main, int left, int top)
            : this ()
        {
           
            Location = new Point(left + space, top);
            Show();

            this.main = main;
            Move += new EventHandler(Menu_Move);
        }

        /// <summary>
        /// Re-docks to main's right edge. Menu_Move then sets main's Left to Left - Width - space,
        /// which is where main already is, so the two handlers settle instead of bouncing.
        /// </summary>
        internal void Main_Moved(object sender, EventArgs e)
        {
            Location = new Point(main.Right + space, main.Top);
        }

        void Menu_Move(object sender, EventArgs e)
        {
            main.Location = new Point(Left - main.Width - space, Top);
        }

        void Menu_Load(object sender, EventArgs e)
        {
            Size = new System.Drawing.Size(21, 84);
        }

        internal void BeginClose()
        {
            timerClose.Start();
            TopMost = false;
        }

        /// <summary>
        /// Steps Opacity by 15 every tick, and the sum is computed as an int, so it cannot wrap.
        /// From 0, a fade-in reaches 255 after 17 ticks (about 425 ms), and the next tick sees 270
        /// and stops. A fade-out forces 0 once the subtraction would go negative, and clears
        /// minimalized so hovering can show the menu again.
        /// </summary>
        void timerFade_Tick(object sender, EventArgs e)
        {
            byte opacStep = 15;

            if (spin > 0)
            {
                if (Opacity + opacStep <= 255)
                    Opacity += opacStep;
                else
                    timerFade.Stop();
            }
            else if (spin < 0)
            {
                if (Opacity - opacStep >= 0)
                    Opacity -= opacStep;
                else
                {
                    timerFade.Stop();
                    Opacity = 0;
                    minimalized = false;
                }
            }


        }

        bool cursorIn;
        bool minimalized;
        /// <summary>
        /// One-shot: it stops itself on its first tick, and starts the fade-out only if no
        /// MouseMove or MouseHover has set cursorIn since the last MouseLeave.
        /// </summary>
        void timerClose_Tick(object sender, EventArgs e)
        {
            timerClose.Stop();
            spin = -1;
            if (!cursorIn)
                timerFade.Start();
        }

        internal void BeginShow()
        {
            timerClose.Stop();
            spin = 1;
            timerFade.Start();
            TopMost = true;
        }

        void Menu_MouseHover(object sender, EventArgs e)
        {
            
            cursorIn = true;
            if (!minimalized)
                BeginShow();

        }

        void Menu_MouseLeave(object sender, EventArgs e)
        {
            cursorIn = false;
            BeginClose();
            SetBitmap(Resources.menu);
        }

        /// <summary>
        /// ORs an extra extended-style bit onto the layered style that PerPixelAlphaForm already
        /// sets.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 128;
                return cp;
            }

        }


    }
}
