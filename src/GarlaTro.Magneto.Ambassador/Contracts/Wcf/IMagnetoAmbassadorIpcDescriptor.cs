using System.ServiceModel.Channels;

namespace GarlaTro.Magneto.Ambassador.Contracts.Wcf
{
	/// <summary>
	///     Describes the Ipc binding that is to be used by the <see cref="IMagnetoAmbassadorService"/>, to set
	///     up a connection to the Magneto Ambassador process with address supplied by <see cref="GetMagnetoAmbassadorAddress"/>.
	/// </summary>
	public interface IMagnetoAmbassadorIpcDescriptor
	{
		/// <summary>
		///     A staging of all properties, to be used by the client to communicate over WCF <see cref="IMagnetoAmbassadorService"/>
		/// </summary>
		Binding Binding { get; }

		/// <summary>
		///     The address to establish a connecting to Magneto Ambassador <see cref="IMagnetoAmbassadorService"/>
		/// </summary>
		string GetMagnetoAmbassadorAddress(string bundleInstanceId);
	}
}
