/*
 * Reads one line from standard input per ReadNew call, decodes it into a SamlCollection and keeps
 * the latest decoded result in Current, which other callers reuse without reading again. An empty
 * line or any exception yields null.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Services.Authentication;

public class SamlReader : ISamlReader
{
    private readonly IStdinReader _stdinReader;
    public SamlCollection? Current { get; private set; }
    public SamlReader(IStdinReader stdinReader)
    {
        _stdinReader = stdinReader;
    }

    private static readonly ILog Log = LogManager.GetLogger<SamlReader>();

    public async Task<SamlCollection?> ReadNew()
    {
        try
        {
            var encodedSaml = await _stdinReader.ReadLine();
            if (string.IsNullOrEmpty(encodedSaml))
            {
                Log.Debug("No saml");
                return null;
            }
            Log.Debug($"Reading encoded saml, length={encodedSaml.Length}");
            var samls = ToolbarLiteHelper.DecodeSamls(encodedSaml);
            Log.Debug(
                $"Decoded saml, length:  WebSSO SAML - {samls?.WebSsoSaml?.Length ?? 0}, CIDP SAML - {samls?.CidpSaml?.Length ?? 0}"
            );
            // Current changes only here, after a successful decode; the empty-line and error paths
            // leave it untouched.
            Current = samls;

            return samls;
        }
        catch (Exception ex)
        {
            // Any failure, whether reading or decoding, is logged and reported as null, so callers
            // handle it the same as absent SAML.
            Log.Error("Error reading saml", ex);
            return null;
        }
    }
}
