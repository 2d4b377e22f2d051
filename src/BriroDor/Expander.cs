/*
 * A collapsible panel: a header control docked at the top, with AntiAliasedLabel menu items
 * stacked below it. Expand and Collapse first raise the cancelable StateChanging, then set
 * Expanded, resize through ArrangeLayout and raise StateChanged; Toggle picks one by the current
 * state. Items added with AddContent form a single-selection list: clicking one marks it Selected,
 * clears the rest and raises MenuItemChanged. ExpanderHelper reads the public menu fields when it
 * builds items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelsaRex;

namespace BriroDor
{
    public class Expander : UserControl
    {
        #region Private Members
        private Control header = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
        public Expander()
            : base()
        {
            InitializeComponent();
            // Expanded is set directly, so no events fire and the size is not arranged until the
            // first Expand or Collapse.
            this.Expanded = false;
        }

        #region Public Properties
        /// <summary>
        /// ExpanderHelper.AddMenuItem copies these style values into each item when it creates it,
        /// so changing them later does not restyle items already added.
        /// </summary>
        public int MenuWidth;
        public Font MenuItemFont;
        public Color MenuItemTextColor = Color.Black;
        public Color MenuItemBackColor = Color.White;
        public Color MenuItemHighlightedBackColor = Color.Gray;
        public Color MenuItemHighlightedTextColor = Color.Black;
        public Boolean Expanded { get; private set; }
        public Control Header
        {
            get { return header; }

            set
            {
                if (header != null)
                {
                    this.Controls.Remove(header);
                }

                header = value;
                header.Dock = DockStyle.Top;
                this.Controls.Add(header);
                this.Controls.SetChildIndex(header, (Controls.Count > 1 ? 1 : 0));
            }
        }
        #endregion

        #region Events
        public event EventHandler StateChanged;
        public event CancelEventHandler StateChanging;
        public event EventHandler MenuItemChanged;
        public event EventHandler HeaderClicked;
        #endregion

        #region Public Method
        public Boolean Expand()
        {
            if (StateChanging != null)
            {
                CancelEventArgs e = new CancelEventArgs();

                StateChanging(this, e);

                // A handler that sets Cancel stops the change: the state and size stay as they
                // were and false is returned.
                if (e.Cancel)
                {
                    return false;
                }
            }

            this.Expanded = true;
            ArrangeLayout();

            // A count of one means only the header is present, so the header itself stands for the
            // selection.
            if (this.Controls.Count == 1 && MenuItemChanged != null)
            {
                MenuItemChanged(this, null);
            }

            // Expanding always selects the first AntiAliasedLabel in Controls order and drops any
            // earlier choice. The exact type test skips subclasses of AntiAliasedLabel.
            foreach (Control c in this.Controls)
            {
                if (c.GetType() == typeof(AntiAliasedLabel))
                {
                    updateMenuItems((AntiAliasedLabel)c);
                    break;
                }
            }

            if (StateChanged != null)
            {
                StateChanged(this, null);
            }

            return true;
        }
        public Boolean Collapse()
        {
            if (StateChanging != null)
            {
                CancelEventArgs e = new CancelEventArgs();

                StateChanging(this, e);

                if (e.Cancel)
                {
                    return false;
                }
            }

            this.Expanded = false;
            ArrangeLayout();

            if (StateChanged != null)
            {
                StateChanged(this, null);
            }

            return true;
        }
        public void RaiseHeaderClickEvent()
        {
            if (HeaderClicked != null)
            {
                HeaderClicked(this, null);
            }
        }
        public Boolean Toggle()
        {
            if (this.Expanded)
            {
                return this.Collapse();
            }
            else
            {
                return this.Expand();
            }
        }
        public void AddContent(AntiAliasedLabel aal)
        {
            int adjustment = 7;
            Control ctrl = aal;

            // The first item goes 3 pixels below the header. Later items are placed by the control
            // count, header included, so the second is at 70 and the third at 95, 25 pixels apart.
            // AddMenuItem makes items 22 high, which leaves 3-pixel gaps. Adding an item does not
            // resize the control until the next Expand or Collapse.
            if (this.Controls.Count == 1)
            {
                ctrl.Top = this.Header.Height + 10 - adjustment;
            }
            else
            {
                ctrl.Top = 25 * this.Controls.Count + 27 - adjustment;
            }
            this.Controls.Add(ctrl);

            ctrl.Click += (sender, ea) => { updateMenuItems(ctrl); };
        }
        /// <summary>
        /// MenuItemChanged is raised once if selectedItem is one of the labels and not at all
        /// otherwise; every other label is deselected either way.
        /// </summary>
        private void updateMenuItems(Control selectedItem)
        {
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl.GetType() == typeof(AntiAliasedLabel))
                {
                    AntiAliasedLabel aal = (AntiAliasedLabel)ctrl;

                    if (selectedItem == aal)
                    {
                        aal.Selected = true;
                        if (MenuItemChanged != null)
                        {
                            MenuItemChanged(this, null);
                        }
                    }
                    else
                    {
                        aal.Selected = false;
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        private void ArrangeLayout()
        {
            int totalHeight = 0;

            if (this.header != null)
            {
                totalHeight = totalHeight + header.Height;
            }

            // Collapsed, height shrinks to the header alone; expanded, it reaches the lowest item.
            // Width is kept.
            if (this.Expanded)
            {
                foreach (Control ctrl in this.Controls)
                {
                    // Bottom includes the header, which is docked at the top. With a 30-pixel
                    // header and items at 33 and 70, each 22 high, the height becomes 92.
                    totalHeight = Math.Max(totalHeight, ctrl.Bottom);
                }
            }
            this.Size = new Size(this.Width, totalHeight);
        }
        #endregion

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
