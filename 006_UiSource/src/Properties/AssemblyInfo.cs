using System.Windows;

// Themes/Generic.xaml holds the controls' default templates.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
