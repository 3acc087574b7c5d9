/*
 * Exposes five read-only URIs for account operations, such as resetting a password or registering
 * a security device.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    public interface ICidpOperationsConfig
    {
        Uri SecurityAwarenessUri { get; }

        Uri ResetPasswordUri { get; }

        Uri RegisterSecurityDeviceUri { get; }

        Uri ResetNortenoUri { get; }

        Uri RegisterAdditionalNortenoUri { get; }
    }
}
