namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp
{
	/// <summary>
	/// One entry of a JNLP descriptor's resources section (j2se, jar, nativelib, property).
	/// </summary>
	public interface IResourceDto
	{
	}
}
