// Stand-in for MaterialDesignThemes.Wpf (Material Design in XAML Toolkit): maps its XAML
// namespace to the stand-ins of this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
