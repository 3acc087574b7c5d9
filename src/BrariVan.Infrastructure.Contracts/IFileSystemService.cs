/*
 * Declares writing text to a file, appending or not, optionally with an Encoding.
 */
using System.Text;

namespace BrariVan.Infrastructure.Contracts {
	public interface IFileSystemService {
		void WriteInFile(string fileName, string text, bool append);

		void WriteInFile(string fileName, string text, bool append, Encoding encoding);

	}
}
