using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Diff;
using BrariVan.Toolbar.Foundation.Diff.VCDiff;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Installation;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    /// <summary>
    /// Applying a patch package through the installer of the program's container, with VCDIFF
    /// deltas (RFC 3284) written here byte by byte.
    /// </summary>
    public class PatchInstallerTests : IDisposable
    {
        private static readonly byte[] Origin = Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog.");

        private const string Target = "The quick brown cat!zzzzzzzzThe quick brown cat!ababababzzzzThe quick bro";

        private static readonly byte[] Header = { 0xD6, 0xC3, 0xC4, 0x00, 0x00 };

        // Window 1, on the origin's 44 bytes (VCD_SOURCE), makes 64 bytes. Its instructions, by
        // default code table index: 32 COPY 16 from 0 (self), 5 ADD "cat!", 0 RUN 8 of 'z',
        // 35 COPY 20 from 44 (here - 28: the target window's start), 180 ADD "ab" then COPY 6
        // from here - 2 (overlapping its own output), 68 COPY 4 from near[1] + 20 ("zzzz"),
        // 116 COPY 4 from same[0][44] ("The ").
        private static readonly byte[] Window1 =
        {
            0x01, 44, 0, 26, 64, 0x00, 7, 9, 5,
            (byte)'c', (byte)'a', (byte)'t', (byte)'!', (byte)'z', (byte)'a', (byte)'b',
            32, 5, 0, 8, 35, 20, 180, 68, 116,
            0, 28, 2, 20, 44
        };

        // Window 2 copies 9 bytes from position 4 of the target written so far (VCD_TARGET), with
        // the Adler-32 checksum of its 9 bytes (VCD_ADLER32, a variable-length integer).
        private static readonly byte[] Window2 =
        {
            0x06, 9, 4, 12, 9, 0x00, 0, 1, 1, 0x81, 0x8F, 0xAC, 0x87, 0x01,
            25,
            0
        };

        private readonly string _directory = Path.Combine(Path.GetTempPath(), "PatchInstallerTests-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public PatchInstallerTests()
        {
            Directory.CreateDirectory(_directory);

            // The modules that register the installer and what it needs, as the Toolbar loads them.
            var builder = new ContainerBuilder();
            builder.RegisterModule(new FoundationAutofacModule_Standard(typeof(PatchInstallerTests).Assembly));
            builder.RegisterModule(new FoundationAutofacModule_Framework());
            builder.RegisterModule(new FoundationModelAutofacModule());
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_directory, true);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (var part in parts)
            {
                all.AddRange(part);
            }

            return all.ToArray();
        }

        private static string Hash(byte[] content)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(content));
            }
        }

        [Fact]
        public async Task Installs_a_package_that_patches_one_file_and_copies_another()
        {
            var originDir = Directory.CreateDirectory(Path.Combine(_directory, "origin")).FullName;
            var packageDir = Directory.CreateDirectory(Path.Combine(_directory, "package")).FullName;
            var outputDir = Path.Combine(_directory, "output");
            var readme = Encoding.ASCII.GetBytes("unchanged");
            File.WriteAllBytes(Path.Combine(originDir, "app.bin"), Origin);
            File.WriteAllBytes(Path.Combine(originDir, "readme.txt"), readme);
            File.WriteAllBytes(Path.Combine(packageDir, "app.bin.patch"), Concat(Header, Window1, Window2));
            File.WriteAllText(Path.Combine(packageDir, PackageConstants.InstallationManifestFileName),
                "<manifest hashAlgorithm=\"SHA256\" diffAlgorithm=\"VCDiff\">" +
                $"<patch path=\"app.bin\" hash=\"{Hash(Encoding.ASCII.GetBytes(Target))}\" />" +
                $"<copy path=\"readme.txt\" hash=\"{Hash(readme)}\" />" +
                "</manifest>");
            var package = Path.Combine(_directory, "package.zip");
            ZipFile.CreateFromDirectory(packageDir, package);

            await _container.Resolve<IPatchInstaller>().InstallAsync(originDir, outputDir, package, new Progress<int>());

            Assert.Equal(Target, File.ReadAllText(Path.Combine(outputDir, "app.bin")));
            Assert.Equal(readme, File.ReadAllBytes(Path.Combine(outputDir, "readme.txt")));
            Assert.Equal(new[] { "app.bin", "readme.txt" }, Directory.GetFiles(outputDir).Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public async Task Files_in_subfolders_are_copied_into_the_same_subfolders()
        {
            var originDir = Directory.CreateDirectory(Path.Combine(_directory, "origin", "sub")).Parent.FullName;
            var packageDir = Directory.CreateDirectory(Path.Combine(_directory, "package")).FullName;
            var outputDir = Path.Combine(_directory, "output");
            var top = Encoding.ASCII.GetBytes("top");
            var nested = Encoding.ASCII.GetBytes("nested");
            File.WriteAllBytes(Path.Combine(originDir, "readme.txt"), top);
            File.WriteAllBytes(Path.Combine(originDir, "sub", "readme.txt"), nested);
            File.WriteAllText(Path.Combine(packageDir, PackageConstants.InstallationManifestFileName),
                "<manifest hashAlgorithm=\"SHA256\" diffAlgorithm=\"VCDiff\">" +
                $"<copy path=\"readme.txt\" hash=\"{Hash(top)}\" />" +
                $"<copy path=\"sub/readme.txt\" hash=\"{Hash(nested)}\" />" +
                "</manifest>");
            var package = Path.Combine(_directory, "package.zip");
            ZipFile.CreateFromDirectory(packageDir, package);

            await _container.Resolve<IPatchInstaller>().InstallAsync(originDir, outputDir, package, new Progress<int>());

            Assert.Equal(top, File.ReadAllBytes(Path.Combine(outputDir, "readme.txt")));
            Assert.Equal(nested, File.ReadAllBytes(Path.Combine(outputDir, "sub", "readme.txt")));
        }

        [Fact]
        public void Decodes_with_the_code_table_the_delta_brings()
        {
            // The table's string form as a delta on the default table's 1536 bytes: entry 1 turns
            // from ADD (size 0) into RUN 3 (inst1[1] = 2 at byte 1, size1[1] = 3 at byte 513).
            var tableDelta = Concat(Header, new byte[]
            {
                0x01, 0x8C, 0x00, 0, 22, 0x8C, 0x00, 0x00, 2, 10, 4,
                2, 3,
                19, 1, 2, 19, 0x83, 0x7F, 2, 19, 0x87, 0x7E,
                0, 2, 0x84, 0x02
            });
            var delta = Concat(new byte[] { 0xD6, 0xC3, 0xC4, 0x00, 0x02, (byte)(tableDelta.Length + 2), 4, 3 }, tableDelta,
                new byte[] { 0x00, 7, 3, 0x00, 1, 1, 0, (byte)'x', 1 });

            Assert.Equal("xxx", Encoding.ASCII.GetString(Decode(delta)));
        }

        public static IEnumerable<object[]> FaultyDeltas()
        {
            var valid = Concat(Header, Window1);
            var wrongChecksum = Concat(valid, Window2);
            wrongChecksum[valid.Length + 13] = 0x02;

            yield return new object[] { "wrong magic", Concat(new byte[] { 0xD6, 0xC3, 0xC5, 0x00, 0x00 }, Window1) };
            yield return new object[] { "truncated", valid.Take(valid.Length - 1).ToArray() };
            yield return new object[] { "secondary compression", new byte[] { 0xD6, 0xC3, 0xC4, 0x00, 0x01, 0x02, 0x00, 5, 1, 0x01, 0, 0, 0 } };
            yield return new object[] { "checksum mismatch", wrongChecksum };
            yield return new object[] { "source segment past the origin's end", Concat(Header, new byte[] { 0x01, 45 }, Window1.Skip(2).ToArray()) };
        }

        [Theory]
        [MemberData(nameof(FaultyDeltas))]
        public void Refuses_a_faulty_delta(string fault, byte[] delta)
        {
            var error = Record.Exception(() => Decode(delta));
            Assert.True(error is VcdiffFormatException, fault + ": " + error);
        }

        private byte[] Decode(byte[] delta)
        {
            var origin = Path.Combine(_directory, "origin.bin");
            var patch = Path.Combine(_directory, "delta.patch");
            var target = Path.Combine(_directory, "target.bin");
            File.WriteAllBytes(origin, Origin);
            File.WriteAllBytes(patch, delta);

            _container.Resolve<IDiffAlgorithmFactory>().Create("VCDiff").Decode(origin, patch, target);
            return File.ReadAllBytes(target);
        }
    }
}
