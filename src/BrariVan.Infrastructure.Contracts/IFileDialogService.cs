/*
 * Declares save and open dialogs that take FileDialogOptions and return FileDialogResult.
 */
namespace BrariVan.Infrastructure.Contracts {
	public interface IFileDialogService {
		FileDialogResult ShowSaveDialog(FileDialogOptions options);

		FileDialogResult ShowOpenDialog(FileDialogOptions options);
	}
}
