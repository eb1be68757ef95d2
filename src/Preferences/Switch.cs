using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wellara.FeedViewer.Preferences
{
    /// <summary>
    /// On/off toggle. Only a click raises ValueChanged; setting Value from code raises nothing.
    /// </summary>
    class Switch : Control
    {
        private bool value;

        internal event Action<Switch> ValueChanged;

        public Switch()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        public bool Value
        {
            get { return value; }
            set
            {
                this.value = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The knob sits on the right half when on, on the left half when off.
            e.Graphics.FillRectangle(value ? SystemBrushes.Highlight : SystemBrushes.ControlLight, this.ClientRectangle);
            e.Graphics.FillRectangle(SystemBrushes.ControlDark, value ? this.Width / 2 : 0, 0, this.Width / 2, this.Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, this.Width - 1, this.Height - 1);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.Value = !value;
            if (ValueChanged != null)
                ValueChanged(this);
        }
    }
}
