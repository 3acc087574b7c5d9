/*
 * Checks an installed package's files against hashes fetched from a hash service and raises an
 * event when the check does not succeed. The public VerifyPackage reports progress and fetches the
 * expected file hashes for the app key, location and version. It then hashes each listed file on
 * the thread pool and compares the result with the expected value. Results tell apart a missing
 * file, a content mismatch, and Unattainable when the hash list, an algorithm or a file could not
 * be obtained.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Packages.Verification
{
    internal class PackageVerifier : IPackageVerifier, IPackageVerificationNotifier
    {
        private static readonly ILog Log = LogManager.GetLogger<PackageVerifier>();

        /// <summary>
        /// Lazy, so the hash service client is created only at the first verification.
        /// </summary>
        private Lazy<IAppHashServiceClient> _appHashServiceClient;
        private readonly IFileSystem _fileSystem;

        public event Action<PackageIdentifier, VarificationError> OnPackageVerificationFailed = delegate { };

        public PackageVerifier(Lazy<IAppHashServiceClient> appHashServiceClient, IFileSystem fileSystem)
        {
            _appHashServiceClient = appHashServiceClient;
            _fileSystem = fileSystem;
        }

        public async Task<VerificationResult> VerifyPackage(PackageIdentifier packageIdentifier, string installationDirectory, IProgress<IProgressStatus> progressMediator)
        {
            progressMediator?.Report(ProgressStatus.VerifyingApplication);
            var verificationResult = await VerifyPackage(packageIdentifier, installationDirectory);

            if (!verificationResult.Success)
            {
                // Fires for every unsuccessful result, Unattainable included, which carries
                // VerificationFailed. ErrorType is always set when Success is false, so .Value
                // cannot throw here.
                OnPackageVerificationFailed(packageIdentifier, verificationResult.ErrorType.Value);
            }

            return verificationResult;
        }

        private async Task<VerificationResult> VerifyPackage(PackageIdentifier packageIdentifier, string installationDirectory)
        {
            var sw = Stopwatch.StartNew();
            var appHashDto = await _appHashServiceClient.Value.GetAppHash(packageIdentifier.AppKey, packageIdentifier.LocationName, packageIdentifier.Version).ConfigureAwait(false);
            // Times are logged in milliseconds; the restart makes the second log cover only the
            // file check.
            Log.Info($"{packageIdentifier} get hash from server takes {sw.ElapsedMilliseconds}");

            sw.Restart();
            if (appHashDto == null)
            {
                // With no hash list, verification cannot run, so the result is Unattainable rather
                // than a failure tied to a file.
                Log.Warn($"Failed to get hash from hash service, package {packageIdentifier} verification would be skipped");
                return VerificationResult.Unattainable;
            }

            var verificationResult = await VerifyPackage(appHashDto.FileHashs, installationDirectory).ConfigureAwait(false);
            Log.Info($"{packageIdentifier} verification takes {sw.ElapsedMilliseconds}");
            return verificationResult;
        }

        private Task<VerificationResult> VerifyPackage(IEnumerable<IFileHashDto> expectedFiles, string packageInstallDirectory)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                try
                {
                    // Stops at the first missing or mismatching file, and an empty list gives
                    // Successfull. Files on disk that are not in the list are not checked.
                    foreach (var fileHash in expectedFiles)
                    {
                        var toVerifyPackageFilePath = Path.Combine(packageInstallDirectory, fileHash.RelativePath);

                        if (!_fileSystem.FileExists(toVerifyPackageFilePath))
                        {
                            Log.Warn($"File {fileHash.RelativePath} missed. Verification Failed");
                            return VerificationResult.Error(VarificationError.MissingFile, fileHash.RelativePath);
                        }

                        var hashAlgorithmName = fileHash.Hash.HashAlgorithmName;
                        // Each file's own hash entry names its algorithm, so files in one package
                        // may use different algorithms.
                        if (!TryCreateHashAlgorithm(hashAlgorithmName, out HashAlgorithm hashAlgorithm))
                        {
                            Log.Warn($"Cannot find hash algorithm for file '{fileHash.RelativePath}' by name: '{hashAlgorithmName}'. Verification crashed");
                            return VerificationResult.Unattainable;
                        }

                        byte[] hash = null;
                        using (var fileStream = _fileSystem.OpenFileForRead(toVerifyPackageFilePath))
                        {
                            hash = hashAlgorithm.ComputeHash(fileStream);
                        }

                        var actualHashBase64 = Convert.ToBase64String(hash);
                        // The Base64 text of the computed hash must equal the expected text
                        // exactly, including case.
                        if (actualHashBase64 != fileHash.Hash.HashBase64)
                        {
                            Log.Warn($"Content of file {fileHash.RelativePath} hash is not equal to expected hash. Algorithm: {hashAlgorithmName}. Expected hash: '{fileHash.Hash.HashBase64}'. Actual hash: '{actualHashBase64}'. Verification Failed");
                            return VerificationResult.Error(VarificationError.CheckSumMismatch, fileHash.RelativePath);
                        }
                    }

                    return VerificationResult.Successfull;
                }
                catch (FileSystemIOException ex)
                {
                    // Only FileSystemIOException becomes Unattainable; other exceptions escape the
                    // task.
                    Log.Warn($"Failed to access file '{ex.Path}'. Verification");
                    return VerificationResult.Unattainable;
                }
            });
        }

        private static bool TryCreateHashAlgorithm(in string hashAlgorithmName, out HashAlgorithm algorithmImpl)
        {
            algorithmImpl = null;
            if (hashAlgorithmName is null)
            {
                return false;
            }

            // HashAlgorithm.Create returns null for names it does not recognise, and the caller
            // reports that as Unattainable.
            algorithmImpl = HashAlgorithm.Create(hashAlgorithmName);

            return !(algorithmImpl is null);
        }
    }
}
