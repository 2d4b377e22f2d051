/*
 * A borderless black form laid over a parent's client area that fades in when shown and fades out
 * before it closes. Two timers step the opacity by 0.1 every 10 ms, up to 0.7 and back to 0.
 * OnFade fires with true when the fade-in ends and with false after the fade-out. The first Close
 * is cancelled and starts the fade-out; closeAll then calls Close again at zero opacity, which
 * goes through.
 */
using System;
using System.Windows.Forms;

namespace BriroDor
{
    public class FadeMask : Form
    {
        public delegate void FadeEventType(object sender, FadeEventArgs fea);
        public event FadeEventType OnFade;

        /// <summary>
        /// At 0.1 per tick the mask reaches 0.7 after about seven ticks.
        /// </summary>
        private double OPACITY = 0.7;
        private double RATE = 0.1;
        private int SPEED = 10;

        private Timer fadeIn = new Timer();
        private Timer fadeOut = new Timer();

        private double timeElapsed;

        public FadeMask(Form parent)
            : base()
        {
            fadeIn.Tick += new EventHandler(onInTick);
            fadeIn.Interval = SPEED;
            fadeIn.Enabled = false;

            fadeOut.Tick += new EventHandler(onOutTick);
            fadeOut.Interval = SPEED;
            fadeOut.Enabled = false;

            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = System.Drawing.Color.Black;
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = parent.ClientSize;
            // PointToScreen of the origin gives the screen position of the parent's client area,
            // so the mask covers that area and not the title bar.
            this.Location = parent.PointToScreen(System.Drawing.Point.Empty);

            // These handlers are removed when the mask closes, so the parent does not keep it.
            parent.Move += new EventHandler(AdjustPosition);
            parent.SizeChanged += new EventHandler(AdjustPosition);
            this.FormClosed += delegate { parent.Move -= AdjustPosition; parent.SizeChanged -= AdjustPosition; };
        }
        private void AdjustPosition(object sender, EventArgs e)
        {
            // The sender is the parent, since this handler is attached only to its Move and
            // SizeChanged events.
            Form f = sender as Form;
            this.Location = f.PointToScreen(System.Drawing.Point.Empty);
            this.ClientSize = f.ClientSize;
        }
        private void onInTick(object source, EventArgs e)
        {
            this.Opacity += RATE;
            timeElapsed += this.fadeIn.Interval;

            if (this.Opacity >= OPACITY)
            {
                fadeIn.Enabled = false;
                timeElapsed = 0;

                if (OnFade != null)
                {
                    OnFade(this, new FadeEventArgs(true));
                }
            }
        }
        private void onOutTick(object source, EventArgs e)
        {
            this.Opacity -= RATE;
            timeElapsed += this.fadeIn.Interval;

            if (this.Opacity <= 0)
            {
                closeAll();
            }
        }
        protected override void OnShown(EventArgs e)
        {
            fadeIn.Enabled = true;
            base.OnShown(e);
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // At zero opacity the close is allowed to proceed; above zero, the close is cancelled
            // and the fade-out started.
            if (Opacity > 0)
            {
                fadeOut.Enabled = true;
                e.Cancel = true;
            }
        }
        private void closeAll()
        {
            timeElapsed = 0;
            fadeOut.Enabled = false;
            this.Close();

            if (OnFade != null)
            {
                OnFade(this, new FadeEventArgs(false));
            }
        }
    }
}
