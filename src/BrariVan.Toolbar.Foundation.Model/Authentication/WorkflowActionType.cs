/*
 * Kinds of action a login workflow can raise for its caller to handle.
 */
namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public enum WorkflowActionType
    {
        ChangeLoginType,
        ResetPassword,
        RegisterSecurityDevice,
        QRCodeLogin,
        OpenMSA,
        OpenSecureId,
        Cancel,
    }
}
