/*
 * Hosts the installation wizard window. Five page controls are created once and swapped into
 * pnlControls by the Mode setter, which also sets which of the Back, Cancel and Next buttons are
 * enabled and what Next says. Button clicks are only forwarded to InstallAgoraController; the form
 * never changes page by itself, so moving between pages depends on the controller setting Mode.
 * InstallLocation and Features expose the options page's values to the controller.
 */
namespace CALVILIO.POS.Setup.InstallAgora;

using System;
using System.ComponentModel;
using System.Windows.Forms;

public partial class WizardForm : Form
{
    private readonly InstallAgoraController controller;

    // Controles que se muestra según el estado actual
    private readonly WelcomeControl welcomeControl;
    /// <summary>
    /// Pages are kept for the form's lifetime, so values entered on the options page survive going
    /// back and forward.
    /// </summary>
    private readonly SelectOptionsControl selectOptionsControl;
    private readonly InstallControl installControl;
    private readonly ProgressControl progressControl;
    private readonly EndControl endControl;

    private Mode currentMode;

    // Ocultar el botón de cerrar de la ventana
    private const int CP_NOCLOSE_BUTTON = 512;

    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;
            // ORs the CP_NOCLOSE_BUTTON class style into the base parameters so the window is
            // created without a usable close button.
            createParams.ClassStyle |= CP_NOCLOSE_BUTTON;
            return createParams;
        }
    }

    public WizardForm(InstallAgoraController controller)
    {
        this.controller = controller;

        // InitializeComponent must run before Mode is set, since the setter uses pnlControls and
        // the three buttons it creates.
        this.InitializeComponent();

        this.welcomeControl = new WelcomeControl { Dock = DockStyle.Fill };
        this.selectOptionsControl = new SelectOptionsControl { Dock = DockStyle.Fill };
        this.installControl = new InstallControl { Dock = DockStyle.Fill };
        this.progressControl = new ProgressControl { Dock = DockStyle.Fill };
        this.endControl = new EndControl { Dock = DockStyle.Fill };

        // Mostrar ventana de bienvenida al inicio
        this.Mode = Mode.Welcome;
    }

    /// <summary>
    /// Hidden keeps the designer from writing Mode into InitializeComponent, where it would run
    /// before the page controls exist.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Mode Mode
    {
        get
        {
            return this.currentMode;
        }

        set
        {
            this.currentMode = value;
            // Only one page is in the panel at a time; clearing removes the previous page without
            // disposing it, so it can be shown again.
            this.pnlControls.Controls.Clear();

            // After this switch the setter calls Application.DoEvents, so the new page paints at
            // once even if the caller goes on with long work on the UI thread.
            switch (value)
            {
                case Mode.Welcome: // Mostrar ventana de bienvenida
                    this.pnlControls.Controls.Add(this.welcomeControl);
                    this.btnBack.Enabled = false;
                    this.btnCancel.Enabled = true;
                    this.btnNext.Enabled = true;
                    this.btnNext.Text = "Siguiente";
                    break;

                case Mode.SelectOptions: // Mostrar ventana de opciones
                    this.pnlControls.Controls.Add(this.selectOptionsControl);
                    this.btnBack.Enabled = true;
                    this.btnCancel.Enabled = true;
                    this.btnNext.Enabled = true;
                    this.btnNext.Text = "Siguiente";
                    break;

                case Mode.Install: // Mostrar confirmación de instalación
                    this.pnlControls.Controls.Add(this.installControl);
                    this.btnBack.Enabled = true;
                    this.btnCancel.Enabled = true;
                    this.btnNext.Enabled = true;
                    this.btnNext.Text = "Instalar";
                    break;

                // During Progress every button is disabled, so the user can neither cancel nor
                // move while installing; End leaves only Next enabled, labelled Terminar.
                case Mode.Progress: // Mostrar progreso de instalación
                    this.pnlControls.Controls.Add(this.progressControl);
                    this.btnBack.Enabled = false;
                    this.btnCancel.Enabled = false;
                    this.btnNext.Enabled = false;
                    this.btnNext.Text = "Siguiente";
                    break;

                case Mode.End: // Mostrar resuldado de la instalación
                    this.pnlControls.Controls.Add(this.endControl);
                    this.btnBack.Enabled = false;
                    this.btnCancel.Enabled = false;
                    this.btnNext.Enabled = true;
                    this.btnNext.Text = "Terminar";
                    break;
            }

            // Actualizar la posible transición de ventana
            Application.DoEvents();
        }
    }

    public string InstallLocation
    {
        get
        {
            // Read from the options page even while another page is shown.
            return this.selectOptionsControl.InstallLocation;
        }
    }

    public string[] Features
    {
        get
        {
            return this.selectOptionsControl.Features;
        }
    }

    private void btnBack_Click(object sender, EventArgs e)
    {
        this.controller.Back();
    }

    private void btnNext_Click(object sender, EventArgs e)
    {
        this.controller.Next();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.controller.Cancel();
    }
}
