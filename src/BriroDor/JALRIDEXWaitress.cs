using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Resources;
using WelsaRex;

namespace BriroDor
{
	/// <summary>
	/// One answer: the number the caller gave GetOrder, and whether Yes was clicked.
	/// </summary>
	public class Order
	{
		public int orderNumber;
		public bool yesOrNo;
	}

	/// <summary>
	/// Shows at most one yes/no prompt, one message and one progress window at a time. Each public
	/// method re-runs itself on the thread that owns the current form.
	/// </summary>
	public class Waitress
	{
		public event WaitressEventHandler YesOrNoOrderReady;
		/// <summary>
		/// One lock per window kind, so closing one kind never waits on another.
		/// </summary>
		object oYesOrNoLock = new object();
		object oSaySomethingLock = new object();
		object oProgressLock = new object();
		public int Width = 340; //default widths
		public int Height = 130;
		public FormStartPosition StartPosition = FormStartPosition.CenterScreen;
		Form yesOrNoPrompt = null;
		Form mySaySomethingPrompt = null;
		private Form notifyPleaseWaitForm = null;
		private LoadingCircle lcInProgress = null;

		/// <summary>
		/// The prompt is closed before listeners run, so a listener may open a new prompt at once.
		/// </summary>
		private void makeOrder(bool yesOrNo, int orderNumber)
		{
			if (yesOrNoPrompt != null)
			{
				yesOrNoPrompt.Close();
				yesOrNoPrompt = null;
			}
			onOrderReady(yesOrNo, orderNumber);
		}
		private void onOrderReady(bool yesOrNo, int orderNumber)
		{
			// The local copy keeps a concurrent unsubscribe from nulling the event between the
			// check and the call. With no subscriber the answer is dropped.
			WaitressEventHandler tempEvent = YesOrNoOrderReady;
			if (tempEvent != null)
			{
				Order order = new Order();
				order.orderNumber = orderNumber;
				order.yesOrNo = yesOrNo;
				tempEvent(order);
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public void CancelOrder()
		{
			if (Util.IsInvokeReadyAndNeeded(yesOrNoPrompt))
			{
				DelegateGeneric cancelorder = new DelegateGeneric(CancelOrder);
				yesOrNoPrompt.Invoke(cancelorder);
			}
			else
			{
                lock (oYesOrNoLock)
                {
                    if (yesOrNoPrompt != null)
                    {
                        yesOrNoPrompt.Close();
                    }
                    yesOrNoPrompt = null;
                }
			}
		}
		/// <summary>
		/// Blocks the caller in ShowDialog until the prompt closes. The answer arrives only through
		/// YesOrNoOrderReady. Closing with Escape, the title bar or CancelOrder raises nothing.
		/// </summary>
		public void GetOrder(string text, string caption, int orderNumber)
		{
			int YCoordinateOfBottomOfHeader;
			if (Util.IsInvokeReadyAndNeeded(yesOrNoPrompt))
			{
				DelegateSSI getpromptdelegate = new DelegateSSI(GetOrder);
				object[] methodargs = { text, caption, orderNumber };
				yesOrNoPrompt.Invoke(getpromptdelegate, methodargs);
			}
			else
			{
				lock (oYesOrNoLock)
				{
					// A prompt still open is closed and replaced by the new one.
					if (yesOrNoPrompt != null && yesOrNoPrompt.IsHandleCreated)
					{
						yesOrNoPrompt.Close();
					}
					createDialogBox(out yesOrNoPrompt, text, caption, out YCoordinateOfBottomOfHeader);
				}
				WelsaRex.AntiAliasedLabel YButton, NButton;
				Designer.CreateButton(out YButton, LocalizedRM.Strings[81], 66, 31);
				Designer.CreateButton(out NButton, LocalizedRM.Strings[82], 66, 31);
				int buttonHeight = YCoordinateOfBottomOfHeader + (int)(MyResources.MARGIN_SPACING_01 * 1.5);
				int betweenButtons = 45; //(includes width of both buttons too)
				// With a 340-wide prompt and 66-wide buttons: Yes at 170 - 45 - 33 = 92, No at 170
				// + 45 - 33 = 182. Both use YButton's width since both buttons are 66 wide.
				int YCoordinate = (yesOrNoPrompt.Width / 2) - betweenButtons - (YButton.Width / 2);
				int NCoordinate = (yesOrNoPrompt.Width / 2) + betweenButtons - (YButton.Width / 2);
				YButton.Location = new Point(YCoordinate, buttonHeight);
				NButton.Location = new Point(NCoordinate, buttonHeight);
				yesOrNoPrompt.Controls.Add(YButton);
				yesOrNoPrompt.Controls.Add(NButton);
				YButton.Click += delegate(object sender, EventArgs e)
				{
					makeOrder(true, orderNumber);
				};
				NButton.Click += delegate(object sender, EventArgs e)
				{
					makeOrder(false, orderNumber);
				};
				// Shrinks the client area to end two margins below the buttons.
				yesOrNoPrompt.ClientSize = new System.Drawing.Size(yesOrNoPrompt.Width, YButton.Location.Y + YButton.Height + MyResources.MARGIN_SPACING_01 * 2);
				yesOrNoPrompt.BringToFront();
				// Shown outside the lock, so CancelOrder can take the lock while this dialog
				// blocks. A closed dialog is not disposed by Close, so it is disposed here.
				using (Form prompt = yesOrNoPrompt) prompt.ShowDialog();
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public void TakeItBack()
		{
			if (Util.IsInvokeReadyAndNeeded(mySaySomethingPrompt))
			{
				DelegateGeneric takeitback = new DelegateGeneric(TakeItBack);
				mySaySomethingPrompt.Invoke(takeitback);
			}
			else
			{
                lock (oSaySomethingLock)
                {
                    if (mySaySomethingPrompt != null)
                    {
                        mySaySomethingPrompt.Close();
                    }
                    mySaySomethingPrompt = null;
                }
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <param name="caption"></param>
		public void SaySomething(string text, string caption)
		{
			int YCoordinateOfBottomOfHeader;
			if (Util.IsInvokeReadyAndNeeded(mySaySomethingPrompt))
			{
				DelegateSS saysomethingdelegate = new DelegateSS(SaySomething);
				object[] methodargs = { text, caption };
				mySaySomethingPrompt.Invoke(saysomethingdelegate, methodargs);
			}
			else
			{
				lock (oSaySomethingLock)
				{
					if (mySaySomethingPrompt != null && mySaySomethingPrompt.IsHandleCreated)
					{
						mySaySomethingPrompt.Close();
					}
					createDialogBox(out mySaySomethingPrompt, text, caption, out YCoordinateOfBottomOfHeader);
				}
				AntiAliasedLabel OtherButton;
				Designer.CreateButton(out OtherButton, LocalizedRM.Strings[74],
					66, 31);
				int buttonHeight = YCoordinateOfBottomOfHeader + (int)(MyResources.MARGIN_SPACING_01 * 1.5);
				int OtherButtonWidth = OtherButton.Width;
				int final_x = (mySaySomethingPrompt.Width / 2) - (OtherButtonWidth / 2);
				OtherButton.Location = new Point(final_x, buttonHeight);
				OtherButton.Click += delegate(object sender, EventArgs e)
				{
					// Only closes. No answer is raised for a message box.
					mySaySomethingPrompt.Close();
					mySaySomethingPrompt = null;
				};
				mySaySomethingPrompt.Controls.Add(OtherButton);
				mySaySomethingPrompt.ClientSize = new System.Drawing.Size(mySaySomethingPrompt.Width, OtherButton.Location.Y + OtherButton.Height + MyResources.MARGIN_SPACING_01 * 2);
				mySaySomethingPrompt.BringToFront();
				using (Form prompt = mySaySomethingPrompt) prompt.ShowDialog(); //DIALOG WON'T HAVE TO RETURN ANYMORE
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <param name="caption"></param>
		public void ShowProgress(string text, string caption)
		{
			// Every exception here and in CloseProgress is swallowed, so a failed show or close is
			// silent.
			try
			{
				if (Util.IsInvokeReadyAndNeeded(notifyPleaseWaitForm))
				{
					DelegateSS showpleasewait = new DelegateSS(ShowProgress);
					notifyPleaseWaitForm.Invoke(showpleasewait, new object[] { text, caption });
				}
				else
				{
					lock (oProgressLock)
					{
						if (notifyPleaseWaitForm != null && notifyPleaseWaitForm.IsHandleCreated)
						{
							notifyPleaseWaitForm.Close();
						}
						createProgressBox(text, caption);
					}
					// The circle starts spinning before ShowDialog blocks this thread.
					lcInProgress.Active = true;
					notifyPleaseWaitForm.BringToFront();
					using (Form progress = notifyPleaseWaitForm) progress.ShowDialog();
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public void CloseProgress()
		{
			try
			{
				if (Util.IsInvokeReadyAndNeeded(notifyPleaseWaitForm))
				{
					DelegateGeneric closepleasewait = new DelegateGeneric(CloseProgress);
					notifyPleaseWaitForm.Invoke(closepleasewait);
				}
				else
				{
					lock (oProgressLock)
					{
						// With no progress window open, the null form throws and the catch
						// swallows it.
						lcInProgress.Active = false;
						notifyPleaseWaitForm.Close();
						notifyPleaseWaitForm = null;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <param name="caption"></param>
		void createProgressBox(string text, string caption)
		{
			notifyPleaseWaitForm = new System.Windows.Forms.Form();
			notifyPleaseWaitForm.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
			notifyPleaseWaitForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			notifyPleaseWaitForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			notifyPleaseWaitForm.MaximizeBox = false;
			notifyPleaseWaitForm.Width = 340;
			notifyPleaseWaitForm.Height = 130;
			notifyPleaseWaitForm.Text = caption;
			notifyPleaseWaitForm.Icon = Configuration.ICON_TRAYICON_JALRIDEX;
			notifyPleaseWaitForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			notifyPleaseWaitForm.KeyPress += new KeyPressEventHandler(handleKeyPressOnDialog);
			///Now then.  The LoadingCircle which is used to create the 'balloon' is from dotnet2.0.  For dotnet 1.1, the loading 
			///circle should probably be used from the LoadingCircle library.  Since it isn't, the notification balloon has a 
			///slightly different size.  We really need to create the progress dialog for 340x130 but when it is overridden to 
			///340x 70 (the balloon dimensions on the 2.0 framework) the result is fugly.  There is probably a more elegant way
			///of making this switch wrt. frameworks, but since the statement that re-sizes it from 130->80 works in both cases,
			///I don't want to spend too much time looking into it.
			notifyPleaseWaitForm.Height = 80;
			notifyPleaseWaitForm.TopMost = true;
			// Paint on original design on the dialog box
			WelsaRex.AntiAliasedLabel MyAALabel = null;
			Designer.CreatePanelText(out MyAALabel,
				MyResources.FONTNAME_PANELTEXT,
				MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
				FontStyle.Bold, "aalText", text, 0, 0);
			MyAALabel.ForeColor = MyResources.COLOR_TEXT;
			MyAALabel.Left = 0;
			// Vertically centred in the final 80-high client area set above.
			MyAALabel.Top = notifyPleaseWaitForm.ClientSize.Height / 2 - MyAALabel.Height / 2;
			MyAALabel.CenteredX = true;
			//we need to have the progress text anti-aliased, so we set the override for this or
			//it will appear jaggy.
			MyAALabel.ForceAntiAliasing = true;
			Designer.CreateProgressMediumCircle(out lcInProgress, "lcInProgress", 0, 0);
			// Circle and label are centred as one group: the circle starts at half the client
			// width minus half their combined width, and the label follows right after it.
			int longesttextplusindicatorwidth = MyAALabel.Width + lcInProgress.Width;
			lcInProgress.Location = new Point(notifyPleaseWaitForm.ClientSize.Width / 2 - longesttextplusindicatorwidth / 2,
				notifyPleaseWaitForm.ClientSize.Height / 2 - (lcInProgress.Height / 2) - 2);
			MyAALabel.Location = new Point(lcInProgress.Location.X + lcInProgress.Width, MyAALabel.Location.Y);
			notifyPleaseWaitForm.Controls.Add(MyAALabel);
			notifyPleaseWaitForm.Controls.Add(lcInProgress);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="text"></param>
		/// <param name="caption"></param>
		void createDialogBox(out Form db, string text, string caption, out int bottomOfTextYCoordinate)
		{
			db = new System.Windows.Forms.Form();
			db.BackColor = MyResources.COLOR_CONTENTBACKGROUND;
			db.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			db.StartPosition = StartPosition;
			db.MaximizeBox = false;
			db.Width = Width;
			db.Height = Height;
			db.Text = caption;
			db.Icon = Configuration.ICON_TRAYICON_JALRIDEX;
			db.KeyPress += new KeyPressEventHandler(handleKeyPressOnDialog);
			db.TopMost = true;
			// Paint on original design on the dialog box
			WelsaRex.AntiAliasedLabel MyAALabel;
			Designer.CreatePanelText(out MyAALabel,
				MyResources.FONTNAME_PANELTEXT,
				MyResources.FONTSIZEPIXELS_FUTURALIGHT_STANDARDTEXT,
				FontStyle.Bold, "aalText", text, 50, 5);
			MyAALabel.ForeColor = MyResources.COLOR_TEXT;
			MyAALabel.Left = 0;
			MyAALabel.Top = MyResources.MARGIN_SPACING_01 * 2;
			MyAALabel.CenteredX = true;
			// Keeps the text one margin in from each side of the form.
			MyAALabel.OverrideWidth = db.Width - (MyResources.MARGIN_SPACING_01 * 2);
			//Note that the +2 for the x coordinate is carbon-copied from blobfish
			MyAALabel.Location = new Point(db.ClientSize.Width / 2 - MyAALabel.Width / 2 + 2, MyAALabel.Location.Y);
			// Callers place their buttons below this Y.
			bottomOfTextYCoordinate = MyAALabel.Location.Y + MyAALabel.Height;
			db.Controls.Add(MyAALabel);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		void handleKeyPressOnDialog(object sender, KeyPressEventArgs ea)
		{
			Form hidemyform = (Form)sender;
			// Escape closes any of the three windows. A yes/no prompt closed this way raises no
			// answer.
			if (ea.KeyChar == (char)Keys.Escape)
			{
				hidemyform.Hide();
				hidemyform.Close();
				hidemyform = null;
			}
		}
	}
}
