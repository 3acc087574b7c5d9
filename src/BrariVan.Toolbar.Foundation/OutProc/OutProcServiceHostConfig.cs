using System;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.Foundation.OutProc
{
    /// <summary>
    /// The addresses of an out-of-process service host, as the launching process passes them
    /// ("/ServiceHost.Address=..." and "/ServiceHost.CallbackAddress=...").
    /// </summary>
    public class OutProcServiceHostConfig : IOutProcServiceHostConfig
    {
        public const string AddressArgument = "ServiceHost.Address";
        public const string CallbackAddressArgument = "ServiceHost.CallbackAddress";

        public OutProcServiceHostConfig(Uri address, Uri callbackAddress = null)
        {
            Address = address;
            CallbackAddress = callbackAddress;
        }

        public Uri Address { get; }

        public Uri CallbackAddress { get; }

        /// <summary>
        /// Both addresses are mandatory: a host started without them throws ArgumentException.
        /// </summary>
        public static OutProcServiceHostConfig FromCommandLineArgs(string[] args)
        {
            var parser = new CommandLineArgumentParser(args);
            return new OutProcServiceHostConfig(
                new Uri(parser.GetMandatoryCommandLineArgumentValue(AddressArgument), UriKind.Absolute),
                new Uri(parser.GetMandatoryCommandLineArgumentValue(CallbackAddressArgument), UriKind.Absolute));
        }

        public override string ToString()
        {
            return $"{nameof(Address)}: {Address}, {nameof(CallbackAddress)}: {CallbackAddress}";
        }
    }
}
