/*
 * Builds a real folder holding bin/app.dll and app.config, feeds the package verifier hash lists
 * through a stub hash service, and checks both its result and its failure event. Each Verify call
 * makes a new verifier whose client reads the _hashes field when asked, so a test sets _hashes
 * before calling Verify. Failures from every call pile up in _failures in call order. The folder
 * sits under the temp path with a unique name and is deleted with its contents after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.PackageHashService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.Verification;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // An installed package's files checked by the package verifier against the hashes the hash
    // service gives, on a real folder.
    public class PackageVerifierTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "verify-" + Guid.NewGuid().ToString("N"));
        private readonly PackageIdentifier _package = new PackageIdentifier("APP", "Prod", "1.0");
        private readonly List<(PackageIdentifier, VarificationError)> _failures = new List<(PackageIdentifier, VarificationError)>();
        private IPackageHashDto _hashes;

        public PackageVerifierTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "bin"));
            File.WriteAllText(Path.Combine(_folder, "bin", "app.dll"), "app");
            File.WriteAllText(Path.Combine(_folder, "app.config"), "config");
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Gives the entry a verifier should accept for a file whose text is content: the SHA-256
        /// of its UTF-8 bytes, Base64-encoded, with the path written with forward slashes.
        /// </summary>
        private static IFileHashDto Hash(string relativePath, string content) =>
            new FileHashDto(relativePath, new ContentHash("SHA-256", Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(content)))));

        private Task<VerificationResult> Verify()
        {
            // The Lazy defers building the hash client until the verifier first asks for it.
            var verifier = new PackageVerifier(new Lazy<IAppHashServiceClient>(() => new HashService(this)), new FileSystem());
            verifier.OnPackageVerificationFailed += (p, e) => _failures.Add((p, e));
            return verifier.VerifyPackage(_package, _folder, null);
        }

        [Fact]
        public async Task A_package_whose_files_match_their_hashes_passes()
        {
            _hashes = new Hashes(Hash("bin/app.dll", "app"), Hash("app.config", "config"));

            var result = await Verify();

            Assert.True(result.Success);
            Assert.Empty(_failures);
        }

        [Fact]
        public async Task A_missing_or_changed_file_fails_the_package_and_names_the_first_bad_file()
        {
            // bin/gone.dll comes before the changed app.config, so the missing file is the one
            // reported. The second list drops it, which leaves the checksum mismatch on
            // app.config.
            _hashes = new Hashes(Hash("bin/app.dll", "app"), Hash("bin/gone.dll", "x"), Hash("app.config", "other"));
            var missing = await Verify();

            _hashes = new Hashes(Hash("bin/app.dll", "app"), Hash("app.config", "other"));
            var changed = await Verify();

            Assert.Equal((VarificationError.MissingFile, "bin/gone.dll"), (missing.ErrorType.Value, missing.ProblemFile));
            Assert.Equal((VarificationError.CheckSumMismatch, "app.config"), (changed.ErrorType.Value, changed.ProblemFile));
            // There is one event per failed call, carrying the package and its error, in the order
            // of the two calls.
            Assert.Equal(new[] { (_package, VarificationError.MissingFile), (_package, VarificationError.CheckSumMismatch) }, _failures);
        }

        [Fact]
        public async Task Without_hashes_from_the_service_the_verification_is_unattainable()
        {
            // With no hashes the stub returns null, which the verifier reports as
            // VerificationFailed rather than as a file error.
            _hashes = null;

            var result = await Verify();

            Assert.False(result.Success);
            Assert.Equal(VarificationError.VerificationFailed, result.ErrorType);
            Assert.Equal(new[] { (_package, VarificationError.VerificationFailed) }, _failures);
        }

        private sealed class Hashes : IPackageHashDto
        {
            public Hashes(params IFileHashDto[] files) => FileHashs = files;
            public IFileHashDto[] FileHashs { get; }
        }

        private sealed class HashService : IAppHashServiceClient
        {
            private readonly PackageVerifierTests _test;
            public HashService(PackageVerifierTests test) => _test = test;

            public Task<IPackageHashDto> GetAppHash(string appKey, string location, string version) =>
                Task.FromResult(appKey == "APP" && location == "Prod" && version == "1.0" ? _test._hashes : null);
        }
    }
}
