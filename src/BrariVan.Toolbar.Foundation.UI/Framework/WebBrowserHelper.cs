/*
 * Attaches an ITermDoc to a WPF WebBrowser through an attached property and, when a document is
 * set, builds an HTML page that embeds the document's path and loads it into the browser. For .pdf
 * paths the page also carries a script that hides the embed and shows a link when neither PDF
 * ActiveX control can be created. The link calls back into .NET through a Scripting object set as
 * the browser's ObjectForScripting, which then navigates the browser straight to the document.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    /// <summary>
    /// This helper class must reside in the Foundation layer due to its reference to ITermDoc (Foundation layer),
    /// </summary>
    public static class WebBrowserHelper
    {
        /// <summary>
        /// Changing the value runs TermDocPropertyChanged; the default is null.
        /// </summary>
        public static readonly DependencyProperty TermDocProperty =
            DependencyProperty.RegisterAttached(
                "TermDoc",
                typeof (ITermDoc),
                typeof (WebBrowserHelper),
                new UIPropertyMetadata( null, TermDocPropertyChanged));

        public static ITermDoc GetTermDoc(DependencyObject obj)
        {
            return (ITermDoc) obj.GetValue(TermDocProperty);
        }

        public static void SetTermDoc(DependencyObject obj, ITermDoc value)
        {
            obj.SetValue(TermDocProperty, value);
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof (WebBrowserHelper));

        private  static void TermDocPropertyChanged(
           DependencyObject o, 
           DependencyPropertyChangedEventArgs e)
        { 
            var webBrowser = o as WebBrowser;
            // Only WebBrowser targets react; on any other element the value is stored but has no
            // effect.
            if (webBrowser == null) 
                return;

            var term = e.NewValue as ITermDoc;
            // Setting the property back to null leaves the page already shown in place.
            if (term == null)
                return;

            const string embeddedScript = 
                @"
                        <script type=""text/javascript"">
                        var getActiveXObject = function(name) {{
                            try {{ return new ActiveXObject(name); }} catch(e) {{}}
                        }};
                        var pdfSupported = getActiveXObject('AcroPDF.PDF') || getActiveXObject('PDF.PdfCtrl');
                        if (!pdfSupported) {{
                            document.getElementById('doc').style.display = 'none';
                            document.getElementById('msg').style.display = 'block';
                        }}
                        </script>";
            // For example "Terms.PDF" gets the script, while "terms.html" gets none, so its
            // message div stays hidden.
            string embeddedScriptBlock = Path.GetExtension(term.DocumentPath).Equals(".pdf", StringComparison.OrdinalIgnoreCase)
                                             ? embeddedScript
                                             : String.Empty;

            string html =  
                    @"
                    <html>
                    <!-- saved from url=(0016)http://localhost -->
                    <body>
                    <embed id=""doc"" src=""" + term.DocumentPath + @""" width=""100%"" height=""100%"" />
                    <div id=""msg"" width=""100%"" height=""100%"" style=""text-align: center; display: none;"">
                        <p>Please click here to open Terms & Conditions: <a href=""javascript:window.external.openTermDocument()"">" + Path.GetFileName(term.DocumentPath) + @"</a>.</p>
                    </div>
                    " + embeddedScriptBlock + @"
                    </body>                    
                    </html>";

            // Set before navigation so window.external is ready when the page's link is clicked.
            webBrowser.ObjectForScripting = new Scripting(webBrowser, term);
 			webBrowser.NavigateToString(html);
		}

        /// <summary>
        /// The class must be public and COM-visible for WebBrowser to expose it to script as
        /// window.external.
        /// </summary>
        [ComVisible(true)]
        public class Scripting
        {
            private readonly WebBrowser _browser;
            private readonly ITermDoc _doc;

            public Scripting(WebBrowser browser, ITermDoc doc)
            {
                _browser = browser;
                _doc = doc;
            }

            /// <summary>
            /// The lowercase name matches the page's window.external.openTermDocument() call.
            /// </summary>
            public void openTermDocument()
            {
                _browser.Navigate(_doc.DocumentPath);
            }
        } 
    }
}
