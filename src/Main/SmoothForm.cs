/*
 * Fades the form's opacity in steps on a timer before closing, minimizing or restoring, and after
 * deactivation, whenever desktop composition is on. Close, Minimize and Restore call private
 * overloads with Begin, which store a state word in the timer's Tag and start the timer. Each tick
 * moves Opacity toward that state's target. On reaching it, the tick handler stops the timer,
 * calls the same overload with Finish to make the real window change, and clears the Tag. Without
 * composition, the change happens at once, and IsClosing reads the same Tag.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace Wellara.FeedViewer.Main
{
    public class SmoothForm
        : MouseTrackForm
    {        
        /// <summary>
        /// The Tag holds the current fade state; the constructor sets "starting" so the first ticks
        /// bring the form to its resting opacity.
        /// </summary>
        private Timer timerFormOpacity;
        private enum WindowChangeStatus
        {
            Begin = 0,
            Finish = 1
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern void DwmIsCompositionEnabled(ref bool pfEnabled);

        protected SmoothForm()
            : base()
        {
            timerFormOpacity = new Timer();
            // 40 ms ticks with 0.08 steps mean a fade from 0 to 1 takes about twelve ticks,
            // roughly half a second.
            timerFormOpacity.Interval = 40;
            timerFormOpacity.Tick += new EventHandler(timerFormOpacity_Tick);
            timerFormOpacity.Tag = "starting";
            timerFormOpacity.Enabled = true;
        }
        
        private void timerFormOpacity_Tick(object sender, EventArgs e)
        {
            string state = timerFormOpacity.Tag.ToString();
            // Stays null for a cleared or unknown Tag, so such ticks leave the opacity alone.
            double? final = null;
            if (state == "starting")
            {
                // With inactive transparency enabled, the form rests at 0.8 instead of fully
                // opaque.
                if (Settings.Instance.InactiveTransparency)
                {
                    final = 0.8;
                }
                else
                {
                    final = 1.0;
                }
            } else if(state == "restoring") {
                final = 1.0;
            } else if(state == "closing" || state == "minimalizing") {
                final = 0;
            } else if(state == "deactivating") {
                final = 0.8;
            }

            if (final.HasValue)
            {
                // Steps by 0.08 only while a full step stays short of the target, otherwise snaps
                // to it; for example, from 0.96 toward 1.0 a step would give 1.04, so Opacity
                // becomes 1.0 and the fade ends.
                if (Opacity < final && Opacity + 0.08 < final)
                {
                    Opacity += 0.08;
                }
                else if (Opacity > final && Opacity - 0.08 > final)
                {
                    Opacity -= 0.08;
                }
                else
                {
                    Opacity = final.Value;
                    timerFormOpacity.Stop();
                    // timerFormOpacity_Stop reads the Tag to choose the finishing action, so the
                    // Tag is cleared only after this call.
                    timerFormOpacity_Stop();
                    timerFormOpacity.Tag = string.Empty;
                }
            }
        }

        private void timerFormOpacity_Stop()
        {
            // Only window-changing states finish here; starting and deactivating end once the
            // opacity is set.
            if (timerFormOpacity.Tag.ToString() == "closing")
            {
                Close(WindowChangeStatus.Finish);
            }
            else if (timerFormOpacity.Tag.ToString() == "minimalizing")
            {
                Minimize(WindowChangeStatus.Finish);
            }
            else if (timerFormOpacity.Tag.ToString() == "restoring")
            {
                Restore(WindowChangeStatus.Finish);
            }
        }

        protected void Close()
        {
            Close(WindowChangeStatus.Begin);
        }

        private void Close(WindowChangeStatus status)
        {
            // With composition, the real close waits until the fade reaches 0 and the tick handler
            // calls back with Finish.
            if (AeroIsEnabled && status == WindowChangeStatus.Begin)
            {
                timerFormOpacity.Tag = "closing";
                timerFormOpacity.Start();
            }
            else if(!AeroIsEnabled || status == WindowChangeStatus.Finish)
            {
                base.Close();
            }
        }

        protected void Restore()
        {
            Restore(WindowChangeStatus.Begin);
        }

        public virtual void SetFocus()
        {
            // A faded form fades back in before Restored runs; a fully opaque one runs it at once.
            if (Opacity < 1)
            {
                this.Restore(WindowChangeStatus.Begin);
            }
            else
            {
                this.Restore(WindowChangeStatus.Finish);
            }
        }

        private void Restore(WindowChangeStatus status)
        {
            // Once a close fade has begun, restore and minimize requests are ignored, so the
            // closing Tag is not replaced.
            if (!IsClosing)
            {
                if (AeroIsEnabled && status == WindowChangeStatus.Begin)
                {
                    // Made normal before fading in, so the fade is seen.
                    WindowState = FormWindowState.Normal;
                    timerFormOpacity.Tag = "restoring";
                    timerFormOpacity.Start();
                }
                else if (!AeroIsEnabled || status == WindowChangeStatus.Finish)
                {
                    Restored();
                }
            }
        }

        protected void Minimize()
        {
            Minimize(WindowChangeStatus.Begin);
        }

        private void Minimize(WindowChangeStatus status)
        {
            if (!IsClosing)
            {
                if (AeroIsEnabled && status == WindowChangeStatus.Begin)
                {
                    timerFormOpacity.Tag = "minimalizing";
                    timerFormOpacity.Start();
                }
                else if (!AeroIsEnabled || status == WindowChangeStatus.Finish)
                {
                    Visible = false;
                    WindowState = FormWindowState.Minimized;
                    Minimalized();
                }
            }
        }

        protected void Deactivate()
        {
            if (!IsClosing && AeroIsEnabled && Settings.Instance.InactiveTransparency)
            {
                timerFormOpacity.Tag = "deactivating";
                timerFormOpacity.Start();
            }
        }

        protected bool IsClosing { get { return timerFormOpacity.Tag.Equals("closing"); } }
        protected virtual void Minimalized() { }
        protected virtual void Restored() { }

        /// <summary>
        /// Returns true if the native query throws, so fades are still attempted.
        /// </summary>
        protected static bool AeroIsEnabled
        {
            get
            {
                try
                {
                    bool aero = true;
                    DwmIsCompositionEnabled(ref aero);
                    return aero;
                }
                catch
                {
                    return true;
                }
            }
        }
    }
}
