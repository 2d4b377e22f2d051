using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BriroDor
{
    /// <summary>
    /// The side menu: Expanders stacked top to bottom, in the order they are added, with one open
    /// at a time. Opening one closes the one that was open; the open one refuses to close by
    /// itself, so a click on its header is reported as HeaderClicked instead.
    /// </summary>
    public class Accordion : Panel
    {
        private readonly List<Expander> lExpanders = new List<Expander>();
        private bool bClosingOthers = false;

        public Accordion()
        {
            BackColor = Color.Transparent;
        }

        public void Add(Expander expander)
        {
            expander.Size = new Size(expander.Header.Width, expander.Header.Height);
            expander.StateChanging += onStateChanging;
            expander.StateChanged += (sender, ea) => { arrange(); };
            lExpanders.Add(expander);
            Controls.Add(expander);
            arrange();
        }

        /// <summary>
        /// Opens the expander whose header has this name; an open one stays open, and an unknown
        /// name changes nothing.
        /// </summary>
        public void ToggleExpander(string sName)
        {
            foreach (Expander expander in lExpanders)
            {
                if (expander.Header.Name == sName && !expander.Expanded)
                {
                    expander.Expand();
                }
            }
        }

        private void onStateChanging(object sender, CancelEventArgs ea)
        {
            Expander expander = (Expander)sender;
            if (expander.Expanded)
            {
                ea.Cancel = !bClosingOthers;
                return;
            }

            bClosingOthers = true;
            try
            {
                foreach (Expander other in lExpanders)
                {
                    if (other != expander && other.Expanded)
                    {
                        other.Collapse();
                    }
                }
            }
            finally
            {
                bClosingOthers = false;
            }
        }

        private void arrange()
        {
            int y = 0;
            foreach (Expander expander in lExpanders)
            {
                expander.Location = new Point(0, y);
                y += expander.Height;
            }
        }
    }
}
