using System.Windows;

// The library's controls that set their default style key to their own type take their default
// templates from themes/generic.xaml in this assembly (022 Themes/Generic.xaml); there are no
// theme-specific dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
