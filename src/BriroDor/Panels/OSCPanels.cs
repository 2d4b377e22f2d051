using System.Drawing;
using System.Windows.Forms;

namespace BriroDor.Panels
{
    /// <summary>
    /// Base of every panel the main window shows. A panel takes the size of the window's content
    /// area and builds its controls in CreatePanel while it is constructed, so what CreatePanel
    /// throws (HostNotRunningException, CancelException) comes out of the constructor.
    /// </summary>
    internal abstract class OSCPanels : UserControl
    {
        protected OSCPanels()
        {
            BackColor = Configuration.COLOR_ACTIVEPANEL;
            Size = new Size(GUI.PanelWidth, GUI.PanelHeight);
            CreatePanel();
        }

        protected abstract void CreatePanel();

        /// <summary>
        /// Asks the open main window to show the named panel, with its menu entry; safe from any
        /// thread.
        /// </summary>
        protected void ChangePanel(string sPanelName)
        {
            if (Util.IsInvokeReadyAndNeeded(this))
            {
                Invoke(new DelegateString(ChangePanel), new object[] { sPanelName });
                return;
            }

            GUI gui = GUI.GetInstance();
            if (gui != null)
            {
                gui.ShowEx(sPanelName);
            }
        }
    }
}
