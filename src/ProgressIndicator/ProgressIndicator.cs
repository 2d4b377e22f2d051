/*
 * Draws a busy indicator: a 100 ms timer moves the head one dot along a ring of eight and
 * repaints. Each paint places every dot on the circle, paler the further it is behind the head.
 * Stop only halts the timer, so the last frame stays.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriroDor;

namespace ProgressIndicator
{
    /// <summary>
    /// A ring of dots in which a dark dot runs round, fading the ones behind it, while started.
    /// </summary>
    public class ProgressIndicator : Control
    {
        private const int DOTS = 8;

        private readonly Timer timer = new Timer();
        private int iPosition = 0;

        public Color CircleColor = Color.DarkGray;
        private RotationType rotation = RotationType.Clockwise;

        public ProgressIndicator()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            timer.Interval = 100;
            timer.Tick += (sender, ea) =>
            {
                // Wraps after the last dot, so 7 goes back to 0.
                iPosition = (iPosition + 1) % DOTS;
                Invalidate();
            };
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            float fSize = Math.Min(Width, Height);
            float fDot = fSize / 4;
            float fRadius = (fSize - fDot) / 2;
            // The angle between neighbouring dots, 45 degrees for eight, times the integer value
            // of rotation.
            double dStep = 2 * Math.PI / DOTS * (int)rotation;

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < DOTS; i++)
            {
                // The dot at iPosition is the head; each one behind it is paler.
                int iBehind = (iPosition - i + DOTS) % DOTS;
                // For example, with iPosition 3, dot 2 has iBehind 1 and alpha 255 - 255/8 = 224,
                // and dot 4 has iBehind 7 and alpha 255 - 223 = 32.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(255 - iBehind * 255 / DOTS, CircleColor)))
                {
                    // Angle 0 is at the top; sine for x and minus cosine for y turn a positive
                    // step clockwise on screen. Subtracting half a dot centres each dot on the
                    // ring.
                    e.Graphics.FillEllipse(brush,
                        (float)(fSize / 2 + fRadius * Math.Sin(i * dStep) - fDot / 2),
                        (float)(fSize / 2 - fRadius * Math.Cos(i * dStep) - fDot / 2),
                        fDot, fDot);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
