using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALVILIO.POS.Setup.Properties;

namespace CALVILIO.POS.Setup.InstallAgora {
	public class SelectOptionsControl : UserControl {
		public SelectOptionsControl() {
			InitializeComponent();
		}

		public string InstallLocation => txtInstallLocation.Text;

		/// <summary>
		/// The features ticked, as named in the installation package.
		/// </summary>
		public string[] Features {
			get {
				var features = new System.Collections.Generic.List<string>();
				if (chkServer.Checked)
					features.Add(Common.Util.SERVER_FEATURE);
				if (chkHub.Checked)
					features.Add(Common.Util.HUB_FEATURE);
				if (chkPos.Checked)
					features.Add(Common.Util.POS_FEATURE);
				return features.ToArray();
			}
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
			lblInstallLocation = new System.Windows.Forms.Label();
			txtInstallLocation = new System.Windows.Forms.TextBox();
			lblFeatures = new System.Windows.Forms.Label();
			chkServer = new System.Windows.Forms.CheckBox();
			chkHub = new System.Windows.Forms.CheckBox();
			chkPos = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			// 
			// lblCaption
			// 
			lblCaption.BackColor = System.Drawing.Color.Transparent;
			lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			lblCaption.Location = new System.Drawing.Point(20, 16);
			lblCaption.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblCaption.Name = "lblCaption";
			lblCaption.Size = new System.Drawing.Size(440, 30);
			lblCaption.TabIndex = 0;
			lblCaption.Text = "Opciones de instalación";
			// 
			// lblInstallLocation
			// 
			lblInstallLocation.BackColor = System.Drawing.Color.Transparent;
			lblInstallLocation.Location = new System.Drawing.Point(20, 80);
			lblInstallLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblInstallLocation.Name = "lblInstallLocation";
			lblInstallLocation.Size = new System.Drawing.Size(440, 19);
			lblInstallLocation.TabIndex = 1;
			lblInstallLocation.Text = "Carpeta de instalación:";
			// 
			// txtInstallLocation
			// 
			txtInstallLocation.Location = new System.Drawing.Point(20, 102);
			txtInstallLocation.Name = "txtInstallLocation";
			txtInstallLocation.Size = new System.Drawing.Size(440, 23);
			txtInstallLocation.TabIndex = 2;
			txtInstallLocation.Text = "C:\\Ágora";
			// 
			// lblFeatures
			// 
			lblFeatures.BackColor = System.Drawing.Color.Transparent;
			lblFeatures.Location = new System.Drawing.Point(20, 150);
			lblFeatures.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblFeatures.Name = "lblFeatures";
			lblFeatures.Size = new System.Drawing.Size(440, 19);
			lblFeatures.TabIndex = 3;
			lblFeatures.Text = "Componentes que se instalarán:";
			// 
			// chkServer
			// 
			chkServer.AutoSize = true;
			chkServer.Checked = true;
			chkServer.Location = new System.Drawing.Point(40, 175);
			chkServer.Name = "chkServer";
			chkServer.Size = new System.Drawing.Size(300, 19);
			chkServer.TabIndex = 4;
			chkServer.Text = "Servidor de Ágora";
			chkServer.UseVisualStyleBackColor = true;
			// 
			// chkHub
			// 
			chkHub.AutoSize = true;
			chkHub.Location = new System.Drawing.Point(40, 200);
			chkHub.Name = "chkHub";
			chkHub.Size = new System.Drawing.Size(300, 19);
			chkHub.TabIndex = 5;
			chkHub.Text = "Hub de Ágora";
			chkHub.UseVisualStyleBackColor = true;
			// 
			// chkPos
			// 
			chkPos.AutoSize = true;
			chkPos.Checked = true;
			chkPos.Location = new System.Drawing.Point(40, 225);
			chkPos.Name = "chkPos";
			chkPos.Size = new System.Drawing.Size(300, 19);
			chkPos.TabIndex = 6;
			chkPos.Text = "Punto de venta (TPV)";
			chkPos.UseVisualStyleBackColor = true;
			// 
			// SelectOptionsControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.White;
			BackgroundImage = Resources.WizardTop;
			BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			Controls.Add(lblCaption);
			Controls.Add(lblInstallLocation);
			Controls.Add(txtInstallLocation);
			Controls.Add(lblFeatures);
			Controls.Add(chkServer);
			Controls.Add(chkHub);
			Controls.Add(chkPos);
			Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Name = "SelectOptionsControl";
			Size = new System.Drawing.Size(493, 312);

			ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Label lblInstallLocation;
		private System.Windows.Forms.TextBox txtInstallLocation;
		private System.Windows.Forms.Label lblFeatures;
		private System.Windows.Forms.CheckBox chkServer;
		private System.Windows.Forms.CheckBox chkHub;
		private System.Windows.Forms.CheckBox chkPos;
	}
}
