/*
 * Base for JNLP resources that apply only to some platforms, with flags for Windows and for the
 * x86 and x64 architectures.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>System dependent resource DTO</summary>
	/// <remarks>https://docs.oracle.com/javase/8/docs/technotes/guides/jweb/tools/javaws.html#BABCDJDA</remarks>
	public interface ISystemDependentResourceDto : IResourceDto
	{
		bool SuitsWindows { get; }

		bool SuitsX86 { get; }

		bool SuitsX64 { get; }
	}
}
