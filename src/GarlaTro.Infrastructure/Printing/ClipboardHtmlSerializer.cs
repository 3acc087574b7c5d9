/*
 * Turns a WPF FlowDocument into a string ready for the clipboard's HTML format. SerializeToHtml
 * walks the blocks recursively into an HTML fragment, descending into sections, list items and
 * table cells. ToClipboardFormat then places that fragment between a fixed HTML start and end and
 * puts the header in front. Among blocks, only paragraphs, sections, lists and tables are written,
 * and among inlines only runs, line breaks, hyperlinks and spans; anything else adds nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using BrariVan.Common;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Writes a flow document's paragraphs, sections, lists and tables as HTML in the clipboard's
	/// HTML format: a header whose StartHTML, EndHTML, StartFragment and EndFragment give the byte
	/// offsets, in the UTF-8 form the clipboard holds, of the HTML and of the copied fragment.
	/// </summary>
	internal sealed class ClipboardHtmlSerializer :
		IClipboardHtmlSerializer
	{
		private const string Header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
		private const string HtmlStart = "<html><body>\r\n<!--StartFragment-->";
		private const string HtmlEnd = "<!--EndFragment-->\r\n</body></html>";

		public string SerializeToHtml(FlowDocument document)
		{
			Guard.ArgumentIsNotNull(document, "document");
			var fragment = new StringBuilder();
			WriteBlocks(fragment, document.Blocks);
			return ToClipboardFormat(fragment.ToString());
		}

		internal static string ToClipboardFormat(string fragment)
		{
			var encoding = Encoding.UTF8;
			// The offsets are written with a fixed width, so the header's length doesn't depend
			// on them.
			var startHtml = encoding.GetByteCount(string.Format(CultureInfo.InvariantCulture, Header, 0, 0, 0, 0));
			// Example: the header is 105 bytes with every offset at ten digits, and HtmlStart is
			// 34, so startFragment is 139. A nine-byte fragment such as <p>Hi</p> gives
			// endFragment 148, and the 34-byte HtmlEnd gives endHtml 182. Non-ASCII text counts in
			// UTF-8 bytes, so é adds two.
			var startFragment = startHtml + encoding.GetByteCount(HtmlStart);
			var endFragment = startFragment + encoding.GetByteCount(fragment);
			var endHtml = endFragment + encoding.GetByteCount(HtmlEnd);
			// The arguments follow the header's order (StartHTML, EndHTML, StartFragment,
			// EndFragment), not the order in which they were computed.
			return string.Format(CultureInfo.InvariantCulture, Header, startHtml, endHtml, startFragment, endFragment) + HtmlStart + fragment + HtmlEnd;
		}

		private static void WriteBlocks(StringBuilder html, IEnumerable<Block> blocks)
		{
			foreach (var block in blocks)
			{
				var paragraph = block as Paragraph;
				var section = block as Section;
				var list = block as List;
				var table = block as Table;
				if (paragraph != null)
				{
					html.Append("<p>");
					WriteInlines(html, paragraph.Inlines);
					html.Append("</p>");
				}
				else if (section != null)
				{
					html.Append("<div>");
					WriteBlocks(html, section.Blocks);
					html.Append("</div>");
				}
				else if (list != null)
				{
					// Bullet marker styles and None become an unordered list; the numbered,
					// lettered and roman styles become an ordered one.
					var tag = list.MarkerStyle == TextMarkerStyle.Disc || list.MarkerStyle == TextMarkerStyle.Circle || list.MarkerStyle == TextMarkerStyle.Square || list.MarkerStyle == TextMarkerStyle.Box || list.MarkerStyle == TextMarkerStyle.None ? "ul" : "ol";
					html.Append('<').Append(tag).Append('>');
					foreach (var item in list.ListItems)
					{
						html.Append("<li>");
						WriteBlocks(html, item.Blocks);
						html.Append("</li>");
					}
					html.Append("</").Append(tag).Append('>');
				}
				else if (table != null)
				{
					WriteTable(html, table);
				}
			}
		}

		private static void WriteTable(StringBuilder html, Table table)
		{
			html.Append("<table>");
			// Header, body and footer row groups all come out as plain rows, one after another.
			foreach (var rowGroup in table.RowGroups)
			{
				foreach (var row in rowGroup.Rows)
				{
					html.Append("<tr>");
					foreach (var cell in row.Cells)
					{
						// A span of 1 is the HTML default, so the attributes appear only above
						// that.
						html.Append("<td");
						if (cell.ColumnSpan > 1)
						{
							html.AppendFormat(CultureInfo.InvariantCulture, " colspan=\"{0}\"", cell.ColumnSpan);
						}
						if (cell.RowSpan > 1)
						{
							html.AppendFormat(CultureInfo.InvariantCulture, " rowspan=\"{0}\"", cell.RowSpan);
						}
						html.Append('>');
						WriteBlocks(html, cell.Blocks);
						html.Append("</td>");
					}
					html.Append("</tr>");
				}
			}
			html.Append("</table>");
		}

		private static void WriteInlines(StringBuilder html, IEnumerable<Inline> inlines)
		{
			foreach (var inline in inlines)
			{
				var run = inline as Run;
				var hyperlink = inline as Hyperlink;
				var span = inline as Span;
				// Hyperlink, Bold, Italic and Underline all derive from Span, so the hyperlink
				// test must come before the span test, or links would be written as plain spans.
				if (run != null)
				{
					// Run text is HTML-encoded, so characters such as < and & stay text.
					html.Append(WebUtility.HtmlEncode(run.Text));
				}
				else if (inline is LineBreak)
				{
					html.Append("<br>");
				}
				else if (hyperlink != null)
				{
					// A hyperlink with no NavigateUri gets an empty href.
					html.Append("<a href=\"").Append(WebUtility.HtmlEncode(hyperlink.NavigateUri == null ? string.Empty : hyperlink.NavigateUri.ToString())).Append("\">");
					WriteInlines(html, hyperlink.Inlines);
					html.Append("</a>");
				}
				else if (span != null)
				{
					// Any other Span is written as a neutral span element around its children.
					var tag = inline is Bold ? "b" : inline is Italic ? "i" : inline is Underline ? "u" : "span";
					html.Append('<').Append(tag).Append('>');
					WriteInlines(html, span.Inlines);
					html.Append("</").Append(tag).Append('>');
				}
			}
		}
	}
}
