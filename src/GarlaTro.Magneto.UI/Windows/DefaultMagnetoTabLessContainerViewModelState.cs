/*
 * Empty data contract: a tab-less container saves no layout state.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.UI.Windows
{
	[DataContract(Name = "DefaultMagnetoTabLessContainerViewModelState")]
	internal sealed class DefaultMagnetoTabLessContainerViewModelState
	{
	}
}
