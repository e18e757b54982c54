using System.Windows;

// OpacityControl sets DefaultStyleKey and finds its style in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
