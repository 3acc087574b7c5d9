/*
 * Declares a help service with an availability flag, the main page and pages by path.
 */
namespace BrariVan.Infrastructure.Contracts {
	public interface IAutobahnHelpService {
		bool IsHelpAvailable { get; }
		void OpenMainPage();
		void OpenChildPage(string path);
	}
}
