using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelsaRex;
using System.Reflection;
using Microsoft.Win32;

namespace BriroDor
{
    /*
     * The about box dialog for the application
     *
     */
    public class AboutBox : System.Windows.Forms.Form
    {
        #region Private Members
        private AntiAliasedLabel aalVersion;
        private AntiAliasedLabel aalCopyright;
        private AntiAliasedLabel aalTM;
        private AntiAliasedLabel aalDescription;
        private AntiAliasedLabel aalOk;

        private TransparentControl tcMainLogo;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        // Custom painting
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A new pen is made on each paint and disposed after use. The line runs at y 70 from
            // one margin to the client width minus one margin: with a margin of 10 and a width of
            // 401, it goes from x 10 to x 391.
            Pen p = new Pen(MyResources.COLOR_BORDERS);
            System.Drawing.Graphics g = e.Graphics;
            g.DrawLine(p, MyResources.MARGIN_SPACING_01, 70, MyResources.MARGIN_SPACING_01 + (this.ClientSize.Width - MyResources.MARGIN_SPACING_01 * 2), 70);
            p.Dispose();
        }
        public AboutBox()
        {
            // The designer setup must come first, because the dynamic layout reads the 401-pixel
            // client width it sets and replaces its background colour.
            InitializeComponent();
            InitializeComponent_Dynamic();
        }
        private void InitializeComponent_Dynamic()
        {
            this.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
            int y = 0;

            this.Icon = Configuration.ICON_TRAYICON_HEALTHY;
            this.Text = LocalizedRM.Strings[65];

            // Main icon
            Designer.CreateImage(out tcMainLogo, "tcMainLogo", MyResources.IMG_BRAVIFENLOGO, MyResources.MARGIN_SPACING_01, MyResources.MARGIN_SPACING_01);
            this.Controls.Add(tcMainLogo);
            // The logo sits one margin from the top, so starting at three margins plus its height
            // leaves a gap of two margins below it.
            y = MyResources.MARGIN_SPACING_01 * 3 + tcMainLogo.Height;

            // App name
            Designer.CreatePanelText(out aalDescription, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold, "aalDescription", LocalizedRM.Strings[62], MyResources.MARGIN_SPACING_01, y);
            aalDescription.ForceAntiAliasing = true;
            aalDescription.CenteredX = false;
            aalDescription.OverrideWidth = this.ClientSize.Width - MyResources.MARGIN_SPACING_01 * 2;
            this.Controls.Add(aalDescription);
            y += aalDescription.Height;
            y += MyResources.MARGIN_SPACING_01 * 2;

            // Version of the app (as defined in the assembly info: the AssemblyVersion)
            Designer.CreatePanelText(out aalVersion, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold, "aalVersion", String.Format(LocalizedRM.Strings[71], Configuration.ProductVersion()), MyResources.MARGIN_SPACING_01, y);
            this.Controls.Add(aalVersion);
            y += aalVersion.Height;

            // Version of the API
            if (ESP.IsComponentAvailable(ESP.Component.EndpointSecurityEngine))
            {
                AntiAliasedLabel aalAPIVersion = null;
                Designer.CreatePanelText(out aalAPIVersion, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold, "aal", "Endpoint Compliance version: ", MyResources.MARGIN_SPACING_01, y);
                this.Controls.Add(aalAPIVersion);
                y += aalAPIVersion.Height;
            }
            y += MyResources.MARGIN_SPACING_01;

            // Company copyright
            Designer.CreatePanelText(out aalCopyright, MyResources.FONTNAME_PANELTEXT, MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT, FontStyle.Bold, "aalCopyright", "© 2011-2013", 0, 0);
            aalCopyright.Location = new System.Drawing.Point(MyResources.MARGIN_SPACING_01, y);

            Designer.CreatePanelText(out aalTM, MyResources.FONTNAME_PANELTEXT, 8, FontStyle.Bold, "aalTM", "TM", 0, 0);
            aalTM.Location = new System.Drawing.Point(aalCopyright.Location.X + aalCopyright.Width - 15, y + 1);
            this.Controls.Add(aalTM);
            aalTM.BringToFront();
            this.Controls.Add(aalCopyright);

            // Increase the height of the form, to accommodate all the elements found in it:
            this.Height = y + aalCopyright.Height + 40;

            Designer.CreateButton(out aalOk, LocalizedRM.Strings[74], 66, 31);
            aalOk.Location = new System.Drawing.Point(this.ClientSize.Width - (MyResources.MARGIN_SPACING_01 + aalOk.Width), this.ClientSize.Height - (MyResources.MARGIN_SPACING_01 + aalOk.Height));
            aalOk.Cursor = Cursors.Hand;
            aalOk.Click += (sender, ea) => { this.Close(); };

            aalCopyright.OverrideWidth = aalOk.Location.X - aalCopyright.Location.X;

            this.Controls.Add(aalOk);

            this.KeyPress += new KeyPressEventHandler(handleKeyPressOnDialog);
        }
        private void handleKeyPressOnDialog(Object sender, KeyPressEventArgs ea)
        {
            var form = (AboutBox)sender;
            // Escape closes the dialog just as OK does.
            if (ea.KeyChar == (char)Keys.Escape)
            {
                form.Close();
                form = null;
            }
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
            this.SuspendLayout();
            // 
            // AboutBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(401, 218);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
