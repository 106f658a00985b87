namespace CALVILIO.POS.Setup.InstallAgora;

/// <summary>
/// The pages of the install wizard, in the order they are shown.
/// </summary>
public enum Mode
{
    Welcome,
    SelectOptions,
    Install,
    Progress,
    End
}
