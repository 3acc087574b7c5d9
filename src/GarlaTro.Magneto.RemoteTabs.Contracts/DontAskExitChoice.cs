/*
 * Enumerates three exit choices: none, exit without saving, and exit with saving.
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public enum DontAskExitChoice
    {
        None,
        ExitWithoutSave,
        ExitWithSave,
    }
}
