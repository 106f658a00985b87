using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALVILIO.POS.Setup.Properties;

namespace CALVILIO.POS.Setup.InstallAgora {
	public class WelcomeControl : UserControl {
		public WelcomeControl() {
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			lblCaption = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// lblCaption
			// 
			lblCaption.BackColor = System.Drawing.Color.Transparent;
			lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			lblCaption.Location = new System.Drawing.Point(205, 28);
			lblCaption.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblCaption.Name = "lblCaption";
			lblCaption.Size = new System.Drawing.Size(280, 60);
			lblCaption.TabIndex = 12;
			lblCaption.Text = "Bienvenido al Asistente de Instalación de Ágora";
			// 
			// label2
			// 
			label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			label2.BackColor = System.Drawing.Color.Transparent;
			label2.Location = new System.Drawing.Point(205, 125);
			label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(280, 160);
			label2.TabIndex = 11;
			label2.Text = "Este asistente instalará Ágora en su equipo.\r\n\r\nPulse Siguiente para continuar o Cancelar para salir del Asistente de Instalación.";
			// 
			// WelcomeControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.White;
			BackgroundImage = Resources.WizardLeft;
			BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			Controls.Add(lblCaption);
			Controls.Add(label2);
			Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Name = "WelcomeControl";
			Size = new System.Drawing.Size(493, 312);

			ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Label label2;
	}
}
