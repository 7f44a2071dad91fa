using System.Windows;

// Default styles of the assembly's own controls (MonthViewCalendar) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
