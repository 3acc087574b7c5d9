/*
 * Builds a WPF FormattedText from a FlowDocument's content. GetRunsAndParagraphs walks the
 * document's element ends in order and yields each Run and Paragraph. GetText joins the run text,
 * adding one newline for each paragraph end. GetFormattedText walks the same sequence again and
 * applies each run's font, brush and decorations to its matching character range, so the two walks
 * must yield identical order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace BrariVan.Toolbar.Foundation.UI.Controls
{
	public static class FlowDocumentExtensions
	{
		private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
		{
			// Stepping by context position visits every element boundary; yielding only at
			// ElementEnd returns each element once, after its children, so a paragraph's newline
			// follows its runs.
			for(var position = doc.ContentStart; position != null && position.CompareTo(doc.ContentEnd) <= 0; position = position.GetNextContextPosition(LogicalDirection.Forward))
				if(position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
				{
					if(position.Parent is Run run)
						yield return run;
					else if(position.Parent is Paragraph para)
						yield return para;
				}
		}

		public static FormattedText GetFormattedText(this FlowDocument doc)
		{
			if(doc == null)
				throw new ArgumentNullException(nameof(doc));

			// Document-level font settings are the default for characters that no run overrides.
			var text = new FormattedText(GetText(doc), System.Globalization.CultureInfo.CurrentCulture, doc.FlowDirection, new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground);
			var index = 0;
			foreach(var item in GetRunsAndParagraphs(doc))
				if(item is Run run)
				{
					// Index mirrors GetText: runs "ab" then "c" then a paragraph end give ranges
					// 0–2 and 2–3, with the newline starting at 3.
					var length = run.Text.Length;
					text.SetFontFamily(run.FontFamily, index, length);
					text.SetFontStyle(run.FontStyle, index, length);
					text.SetFontWeight(run.FontWeight, index, length);
					text.SetFontSize(run.FontSize, index, length);
					text.SetForegroundBrush(run.Foreground, index, length);
					text.SetFontStretch(run.FontStretch, index, length);
					text.SetTextDecorations(run.TextDecorations, index, length);
					index += length;
				}
				else
					index += Environment.NewLine.Length;
			return text;
		}

		private static string GetText(FlowDocument doc)
		{
			var text = new StringBuilder();
			foreach(var item in GetRunsAndParagraphs(doc))
				text.Append(item is Run run ? run.Text : Environment.NewLine);
			return text.ToString();
		}
	}
}
