/*
 * Lays out in code a fixed, topmost dialog that shows a message label above a marquee bar.
 */
using System.Windows.Forms;

namespace CALVILIO.POS.Setup.Common.UI
{
	/// <summary>
	/// Shows a message while a long task runs. It has no buttons and no close box.
	/// </summary>
	public class WaitForm : Form
	{
		public WaitForm(string message)
		{
			InitializeComponent();
			// Only valid after InitializeComponent has created the label.
			lblMessage.Text = message;
		}

		private void InitializeComponent()
		{
			lblMessage = new System.Windows.Forms.Label();
			progressBar = new System.Windows.Forms.ProgressBar();
			SuspendLayout();
			// 
			// lblMessage
			// 
			lblMessage.Location = new System.Drawing.Point(12, 12);
			lblMessage.Name = "lblMessage";
			lblMessage.Size = new System.Drawing.Size(360, 40);
			lblMessage.TabIndex = 0;
			// 
			// progressBar
			// 
			progressBar.Location = new System.Drawing.Point(12, 60);
			progressBar.Name = "progressBar";
			progressBar.Size = new System.Drawing.Size(360, 20);
			progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			progressBar.TabIndex = 1;
			// 
			// WaitForm
			// 
			ClientSize = new System.Drawing.Size(384, 92);
			ControlBox = false;
			Controls.Add(lblMessage);
			Controls.Add(progressBar);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "WaitForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			TopMost = true;
			ResumeLayout(false);
		}

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.ProgressBar progressBar;
	}
}
