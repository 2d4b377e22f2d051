using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelsaRex
{
	/// <summary>
	/// User control that paints itself over its parent: a centred image, optional text with a drop
	/// shadow, a tint of BackColor at alpha Opacity, and a tooltip.
	/// </summary>
	public class TransparentControl : System.Windows.Forms.UserControl
	{
		const Graphics NO_BUFFER_GRAPHICS = null;
		const Bitmap NO_BACK_BUFFER = null;
		const BufferedGraphics NO_MANAGED_BACK_BUFFER = null;

		readonly System.Windows.Forms.Timer refresher;

		private Font _font = new Font("Arial", 13);
		private Color _shadowcolor = Color.FromArgb(82, 82, 82);

		private Image _image = null;
		private bool _doubleBuffered;
		private BufferedGraphicsContext GraphicManager;
		private BufferedGraphics ManagedBackBuffer;
		public int Opacity;
		private System.Windows.Forms.ToolTip _toolTip;
		private string _toolTipText;
		private System.ComponentModel.IContainer components;
		public string ToolTipText { get { return _toolTipText; } set { _toolTipText = value; } }
		public Font Font { get { return _font; } set { _font = value; } }
		public Color ShadowColor { get { return _shadowcolor; } set { _shadowcolor = value; } }

		public TransparentControl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			_toolTip = new ToolTip(this.components);
			// Setting AutomaticDelay also resets InitialDelay, AutoPopDelay and ReshowDelay, so
			// the two overrides below must come after it. Int16.MaxValue keeps the tip up for
			// 32767 ms.
			_toolTip.AutomaticDelay = Int16.MaxValue;
			_toolTip.InitialDelay = 0;
			_toolTip.ShowAlways = true;
			_toolTip.AutoPopDelay = Int16.MaxValue;

			this.Resize += new EventHandler(DoubleBufferControl_Resize);
			// SupportsTransparentBackColor must be on before BackColor is set to
			// Color.Transparent, or that assignment throws.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.BackColor = Color.Transparent;
			this.PreventFlickering = true;
			GraphicManager = BufferedGraphicsManager.Current;
			// Sized from the size at construction; the Resize handler reallocates only while
			// PreventFlickering is true.
			GraphicManager.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);   //SET THE BUFFER SIZE 1 PIXEL BIGGER THEN THE CONTROL.
			using (Graphics g = this.CreateGraphics()) ManagedBackBuffer = GraphicManager.Allocate(g, this.ClientRectangle); //LOAD THE BUFFER INTO MEMORY

		}

		public void ShowToolTip(Control c)
		{
			if (!string.IsNullOrEmpty(_toolTipText))
			{
				_toolTip.Show(_toolTipText, c);
			}
		}
		public void HideToolTip(Control c)
		{
			if (!string.IsNullOrEmpty(_toolTipText))
			{
				_toolTip.Hide(c);
			}
		}

		/// <summary>
		/// Recreating the handle makes the parent's pixels behind the new position show through
		/// again. Without a base.OnMove call, the Move event is never raised.
		/// </summary>
		protected override void OnMove(EventArgs e)
		{
			this.RecreateHandle();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Do not call the base class OnPaint(e) if you don't want to show the control.

			StringFormat sf;
			SolidBrush drawBrush;
			Rectangle dims;
			int x, y;

			// Without an image the buffer is neither cleared nor drawn on, so whatever it last
			// held is rendered.
			if (_doubleBuffered)
			{
				if (_image != null) //IMAGE/TEXT CAN EXIST IN ADDITION TO SIMPLE BACKGROUND
				{
					ManagedBackBuffer.Graphics.Clear(this.BackColor);
					// Integer centring, e.g. a control 100 wide with an image 40 wide gives x = 50
					// - 20 = 30.
					ManagedBackBuffer.Graphics.DrawImage(_image, (float)((this.Width / 2) - (_image.Width / 2)), (float)((this.Height / 2) - (_image.Height / 2)), _image.PhysicalDimension.Width, _image.PhysicalDimension.Height);
					if (!string.IsNullOrEmpty(this.Text))
					{
						// Text which has '\r\n' in it is centered vertically by measuring its height manually.
						sf = new StringFormat();
						x = 0;
						y = 0;
						y = (this.Height / 2) - (int)(measureDisplayStringDimensions(ManagedBackBuffer.Graphics).Height / 2);
						sf.Alignment = StringAlignment.Center;
						drawBrush = new SolidBrush(this.ShadowColor);
						// The shadow goes one pixel down and right and is drawn first, so the
						// ForeColor text lands on top of it.
						dims = new Rectangle(x + 1, y + 1, this.Width, this.Height);
						ManagedBackBuffer.Graphics.DrawString(Text, this.Font, drawBrush, dims, sf);
						drawBrush.Dispose();
						drawBrush = new SolidBrush(this.ForeColor);
						dims = new Rectangle(x, y, this.Width, this.Height);
						ManagedBackBuffer.Graphics.DrawString(Text, this.Font, drawBrush, dims, sf);
						drawBrush.Dispose();
						sf.Dispose();
					}
				}
				ManagedBackBuffer.Render(e.Graphics);
			}
			else if (_image != null)
			{
				e.Graphics.DrawImage(_image, (float)((this.Width / 2) - (_image.Width / 2)), (float)((this.Height / 2) - (_image.Height / 2)), _image.PhysicalDimension.Width, _image.PhysicalDimension.Height);
			}

			// The tint is drawn last, over the image and text. Opacity must be 0 to 255 or
			// FromArgb throws, and a zero Width or Height makes the Bitmap constructor throw.
			Image image = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(image);
			try
			{
				g.Clear(Color.Transparent);
				using (Brush Backgroundbrush = new SolidBrush(Color.FromArgb(this.Opacity, this.BackColor)))
					g.FillRectangle(Backgroundbrush, 0, 0, this.Width, this.Height);
			}
			finally
			{
				if (g != null)
				{
					g.Dispose();
				}
			}
			e.Graphics.DrawImage(image, 0, 0, this.Width, this.Height);
			image.Dispose();
		}
		/// <summary>
		/// Left empty so the base class paints no background over what shows through.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		/// <summary>
		/// Mono destroys the old handle at once but makes the new one only when the message loop
		/// gets to it, and moving or sizing the control in between fails; there a repaint stands in
		/// for the new handle.
		/// </summary>
		protected new void RecreateHandle()
		{
			if (Type.GetType("Mono.Runtime") != null)
				Invalidate();
			else
				base.RecreateHandle();
		}
		public void Redraw()
		{
			this.RecreateHandle(); //don't know if there's a less hackish way to do this, but this works at least.
		}
		/// <summary>
		/// One-shot: recreates the handle once, then stops the timer.
		/// </summary>
		private void TimerOnTick(Object source, EventArgs e)
		{
			this.RecreateHandle(); //don't know if there's a less hackish way to do this, but this works at least.
			refresher.Stop();
		}
		private void DoubleBufferControl_Resize(Object sender, EventArgs e)
		{
			if (this._doubleBuffered)
			{
				GraphicManager.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);   //SET THE BUFFER SIZE 1 PIXEL BIGGER THEN THE CONTROL.
				if (ManagedBackBuffer != null) this.ManagedBackBuffer.Dispose();
				using (Graphics g = this.CreateGraphics()) ManagedBackBuffer = GraphicManager.Allocate(g, this.ClientRectangle); //LOAD THE BUFFER INTO MEMORY
				this.Refresh();
			}
		}

		public Image Image
		{
			get { return _image; }
			// Resizes the control to the image. A null value throws here, after the field is
			// already set.
			set
			{
				_image = value;
				this.Width = _image.Width;
				this.Height = _image.Height;
				this.RecreateHandle();
			}
		}
		/// <summary>
		/// Only flips the flag. The buffer from the constructor stays allocated either way.
		/// </summary>
		public bool PreventFlickering
		{
			get { return _doubleBuffered; }
			set { _doubleBuffered = value; }
		}

		/// <summary>
		/// Measures Text inside a 1000x1000 box and keeps the widest bounds seen, one pass per
		/// non-empty "\r\n" line. Text that is empty or only line breaks gives an empty rectangle.
		/// </summary>
		private RectangleF measureDisplayStringDimensions(Graphics g)
		{
			StringFormat drawFormat = new StringFormat();
			CharacterRange[] characterRanges = {new CharacterRange(0, this.Text.Length)};
			Region[] stringRegions = new Region[1];
			//per described behavior of MeasureCharacterRange
			//we create a rectangle here which is the allowable space of the bounding box.
			RectangleF layoutRectangle;
			float initial_width = 1000, initial_height = 1000;
			layoutRectangle = new RectangleF(0, 0, initial_width, initial_height);
			drawFormat.SetMeasurableCharacterRanges(characterRanges);
			String[] lines = this.Text.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			RectangleF widest_bounds = new RectangleF(0, 0, 0, 0);
			foreach(String line in lines)
			{
				stringRegions = g.MeasureCharacterRanges(this.Text, this.Font, layoutRectangle, drawFormat);
				layoutRectangle = stringRegions[0].GetBounds(g);
				stringRegions[0].Dispose();
				//keep the widest bounds so that controls which center on the largest line of text do so correctly.
				if(widest_bounds.Width < layoutRectangle.Width) widest_bounds = layoutRectangle;
			}
			layoutRectangle = widest_bounds;
			drawFormat.Dispose();
			return layoutRectangle;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (ManagedBackBuffer != null)
				{
					ManagedBackBuffer.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
