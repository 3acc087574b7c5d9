/*
 * Declares async verification of an installation directory against a PackageIdentifier, with
 * progress reports. Also declares an enum naming three kinds of failure.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages.Verification;

internal interface IPackageVerifier
{
    Task<VerificationResult> VerifyPackage(PackageIdentifier packageIdentifier, string installationDirectory, IProgress<IProgressStatus> progressMediator);
}

public enum VarificationError
{
    MissingFile,
    CheckSumMismatch,
    VerificationFailed,
}
