/*
 * Shows a small settings dialog with one option: whether the application starts at Windows login.
 * The constructor reads the current state from ESE into the checkbox and keeps a copy. OK calls
 * applyChanges, which calls ESE only when the box differs from that copy, and then closes; Cancel
 * and Escape close without applying. If AgentMonitor reports a user-defined API URL, a text line
 * showing it is added and the form grows to make room.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using WelsaRex;
using BriroDor.Components;

namespace BriroDor
{
    public class ConfigureUI : System.Windows.Forms.Form
    {
        #region Private Members
        private CheckBox cbStartOnLogin;

        /// <summary>
        /// Holds the checkbox state from when the dialog opened; applyChanges compares against it
        /// so ESE is only called for a real change.
        /// </summary>
        private bool m_initial_bStartOnLogin;

        private AntiAliasedLabel aalOk;
        private AntiAliasedLabel aalCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private AntiAliasedLabel aalStartOnLogin;
        #endregion

        public ConfigureUI()
        {
            InitializeComponent();
            InitializeComponent_Dynamic();

            // If reading the startup state throws, the error is swallowed. The checkbox keeps its
            // unchecked default and the snapshot stays false, so checking the box later will try
            // to enable startup.
            try
            {
                if (ESE.IsWindowsStartupEnabled() == true)
                {
                    cbStartOnLogin.Checked = true;
                }
                else
                {
                    cbStartOnLogin.Checked = false;
                }

                /* done this way to avoid tabstop */
                cbStartOnLogin.TabStop = false;
                m_initial_bStartOnLogin = cbStartOnLogin.Checked;
            }
            catch (Exception) { }
        }

        private void InitializeComponent_Dynamic()
        {
            this.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            this.Text = LocalizedRM.Strings[66];

            this.cbStartOnLogin.Font = Designer.GetFont(MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold);
            this.cbStartOnLogin.ForeColor = MyResources.COLOR_TEXT;

            // API URL
            String url;
            // The URL text goes 30 pixels below the checkbox and the form grows by 35. This must
            // happen before the buttons are placed, because their y is taken from the form height.
            if (AgentMonitor.Instance.IsApiUrlUserDefined(out url))
            {
                AntiAliasedLabel aal = null;
                Designer.CreatePanelText(out aal, MyResources.FONTNAME_PANELTEXT, 13.0f, FontStyle.Regular, "aalApiUrl", "SecureSurf API URL:\r\n" + url, cbStartOnLogin.Location.X, cbStartOnLogin.Location.Y + 30, ClientSize.Width - 20);
                this.Height += 35;
                this.Controls.Add(aal);
            }

            // The buttons:
            Designer.CreateButton(out aalOk, LocalizedRM.Strings[74], 66, 31);
            // Click handlers run in the order they were added, so the changes are applied, and any
            // error is shown, before the dialog closes.
            aalOk.Click += (sender, ea) => { applyChanges();};
            aalOk.Click += (sender, ea) => { this.Close(); };

            Designer.CreateButton(out aalCancel, LocalizedRM.Strings[73], 66, 31);
            aalCancel.Click += (sender, ea) => { this.Close(); };

            // ... and their location:
            int x_distance_between_the_2_buttons = 45;
            // Each button's centre is 45 pixels from the form's horizontal centre. With a form
            // width of 340 and 66-pixel buttons, x_left is 170 - 45 - 33 = 92 and x_right is 170 +
            // 45 - 33 = 182, leaving a 24-pixel gap.
            int y = (this.Height - (aalOk.Height + Configuration.MARGIN_DIALOGBOX_BOTTOM + 20));
            int aal_width = aalOk.Width;
            int x_left = (this.Width / 2) - x_distance_between_the_2_buttons - aal_width / 2;
            int x_right = (this.Width / 2) + x_distance_between_the_2_buttons - aal_width / 2;

            aalOk.Location = new Point(x_left, y);
            aalCancel.Location = new Point(x_right, y);

            this.Controls.Add(aalOk);
            this.Controls.Add(aalCancel);

            aalStartOnLogin.BackColor = this.BackColor;
            aalStartOnLogin.ForeColor = MyResources.COLOR_TEXT;
            aalStartOnLogin.Click += aalStartOnLogin_Click;

            this.KeyPress += new KeyPressEventHandler(handleKeyPressOnDialog);
        }
        private void applyChanges()
        {
            try
            {
                if (cbStartOnLogin.Checked != m_initial_bStartOnLogin)
                {
                    if (cbStartOnLogin.Checked)
                    {
                        ESE.EnableWindowsStartup();
                    }
                    else
                    {
                        ESE.DisableWindowsStartup();
                    }
                }
            }
            // A service that is not running is told to the user, not taken for a change applied.
            catch (Exception e) { new Waitress().SaySomething(e.Message, LocalizedRM.Strings[66]); }
        }
        private void handleKeyPressOnDialog(Object sender, KeyPressEventArgs ea)
        {
            var form = (ConfigureUI)sender;
            // Escape closes without applying changes.
            if (ea.KeyChar == (char)Keys.Escape)
            {
                form.Close();
                form = null;
            }
        }
        /// <summary>
        /// Clicking the caption label toggles the checkbox, so the label works as the checkbox's
        /// own text.
        /// </summary>
        private void aalStartOnLogin_Click(object sender, EventArgs ea)
        {
            cbStartOnLogin.Checked = !cbStartOnLogin.Checked;
        }
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureUI));
            this.cbStartOnLogin = new System.Windows.Forms.CheckBox();
            this.aalStartOnLogin = new WelsaRex.AntiAliasedLabel();
            this.SuspendLayout();
            // 
            // cbStartOnLogin
            // 
            this.cbStartOnLogin.AutoSize = true;
            this.cbStartOnLogin.ForeColor = System.Drawing.Color.Black;
            this.cbStartOnLogin.Location = new System.Drawing.Point(12, 24);
            this.cbStartOnLogin.Name = "cbStartOnLogin";
            this.cbStartOnLogin.Size = new System.Drawing.Size(15, 14);
            this.cbStartOnLogin.TabIndex = 1;
            this.cbStartOnLogin.TabStop = false;
            this.cbStartOnLogin.UseVisualStyleBackColor = true;
            // 
            // aalStartOnLogin
            // 
            this.aalStartOnLogin.BackColor = System.Drawing.Color.White;
            this.aalStartOnLogin.CenteredX = false;
            this.aalStartOnLogin.CenteredY = false;
            this.aalStartOnLogin.ForceAntiAliasing = true;
            this.aalStartOnLogin.ForeColor = System.Drawing.Color.Black;
            this.aalStartOnLogin.HighlightedBackColor = System.Drawing.Color.Gray;
            this.aalStartOnLogin.HighlightedForeColor = System.Drawing.Color.Black;
            this.aalStartOnLogin.Location = new System.Drawing.Point(33, 25);
            this.aalStartOnLogin.Name = "aalStartOnLogin";
            this.aalStartOnLogin.OverrideHeight = -1;
            this.aalStartOnLogin.OverrideWidth = -1;
            this.aalStartOnLogin.RoundedRectangleBackground = false;
            this.aalStartOnLogin.RoundedRectangleBackgroundColor = System.Drawing.Color.White;
            this.aalStartOnLogin.Selected = false;
            this.aalStartOnLogin.Size = new System.Drawing.Size(252, 13);
            this.aalStartOnLogin.TabIndex = 2;
            this.aalStartOnLogin.Text = LocalizedRM.Strings[63];
            // 
            // ConfigureUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(334, 102);
            this.Controls.Add(this.aalStartOnLogin);
            this.Controls.Add(this.cbStartOnLogin);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConfigureUI";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
