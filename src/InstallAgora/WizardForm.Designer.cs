namespace CALVILIO.POS.Setup.InstallAgora;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class WizardForm
{
    private IContainer components;

    private Button btnBack;
    private Button btnCancel;
    private Button btnNext;
    private GroupBox groupBox1;
    private Panel pnlControls;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new(typeof(WizardForm));
        this.btnBack = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnNext = new System.Windows.Forms.Button();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.pnlControls = new System.Windows.Forms.Panel();
        this.SuspendLayout();

        this.btnBack.Location = new System.Drawing.Point(216, 328);
        this.btnBack.Name = "btnBack";
        this.btnBack.Size = new System.Drawing.Size(75, 23);
        this.btnBack.TabIndex = 8;
        this.btnBack.Text = "Atrás";
        this.btnBack.UseVisualStyleBackColor = true;
        this.btnBack.Click += this.btnBack_Click;

        this.btnCancel.Location = new System.Drawing.Point(408, 328);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 7;
        this.btnCancel.Text = "Cancelar";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += this.btnCancel_Click;

        this.btnNext.Location = new System.Drawing.Point(296, 328);
        this.btnNext.Name = "btnNext";
        this.btnNext.Size = new System.Drawing.Size(75, 23);
        this.btnNext.TabIndex = 6;
        this.btnNext.Text = "Siguiente";
        this.btnNext.UseVisualStyleBackColor = true;
        this.btnNext.Click += this.btnNext_Click;

        this.groupBox1.Location = new System.Drawing.Point(2, 312);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(493, 2);
        this.groupBox1.TabIndex = 10;
        this.groupBox1.TabStop = false;

        this.pnlControls.Location = new System.Drawing.Point(0, 0);
        this.pnlControls.Name = "pnlControls";
        this.pnlControls.Size = new System.Drawing.Size(493, 312);
        this.pnlControls.TabIndex = 9;

        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(493, 359);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.pnlControls);
        this.Controls.Add(this.btnBack);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnNext);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.Name = "WizardForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Instalación de Ágora";
        this.TopMost = true;
        this.TransparencyKey = System.Drawing.Color.FromArgb(64, 0, 64);
        this.ResumeLayout(false);
    }
}
