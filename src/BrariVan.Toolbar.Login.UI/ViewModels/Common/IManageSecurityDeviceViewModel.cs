/*
 * Exposes five URIs for ordering, registering and resetting Norteno or security devices, plus one
 * command, LinkCommand, for views to bind.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Common;

public interface IManageSecurityDeviceViewModel
{
    Uri OrderNortenoUri { get; }
    Uri RegisterSecurityDeviceUri { get; }
    Uri OrderNewNortenoUri { get; }
    Uri ResetNortenoUri { get; }
    Uri RegisterAdditionalNortenoUri { get; }
    ICommand LinkCommand { get; }
}
