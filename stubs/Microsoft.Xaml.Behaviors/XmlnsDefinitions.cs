// Stand-in for the Microsoft.Xaml.Behaviors library: the XAML namespace under which the library
// publishes its types, as the library does, so XAML may use "http://schemas.microsoft.com/xaml/behaviors".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors.Core")]
