/*
 * Immutable holder for the settings of one find-in-page request: the search text and the
 * match-case, direction and next-match flags, all set once by the constructor.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Find
{
    internal sealed class WebView2FindRequest
    {
        public WebView2FindRequest(string text, bool matchCase, bool backward, bool onNext)
        {
            Text = text;
            MatchCase = matchCase;
            Backward = backward;
            OnNext = onNext;
        }

        public string Text { get; }
        public bool MatchCase { get; }
        public bool Backward { get; }
        public bool OnNext { get; }

        /// <summary>
        /// Formats every field as name and value pairs, which makes the request readable in logs.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Text)}: {Text}, {nameof(MatchCase)}: {MatchCase}, {nameof(Backward)}: {Backward}, {nameof(OnNext)}: {OnNext}";
        }
    }
}
