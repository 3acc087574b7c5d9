/*
 * Holds proxy settings in a form YAXLib serializes to a file named ProxySettings.settings under
 * the root element ProxySettings, with public read-write properties for type, host, port and
 * credentials.
 */
namespace BrariVan.Toolbar.Foundation.Model.Proxy;

using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Settings;
using YAXLib;

[FileName("ProxySettings.settings")]
[YAXSerializeAs("ProxySettings")]
public class SerializableProxySettings
{
    /// <summary>
    /// A new instance starts as System type on port 80, with no host or credentials.
    /// </summary>
    public SerializableProxySettings()
    {
        Type = ProxySettingsType.System;
        Port = 80;
    }

    public ProxySettingsType Type { get; set; }
    public string Host { get; set; }
    public int Port { get; set; }
    public bool UseCredential { get; set; }
    public string UserName { get; set; }
    public string Domain { get; set; }
    public string Password { get; set; }

    /// <summary>
    /// The text leaves out Password and UseCredential.
    /// </summary>
    public override string ToString()
    {
        return $"{{Type: {Type}, Host: {Host}, Port: {Port}, UserName: {UserName}, Domain: {Domain}}}";
    }
}
