// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): maps its XAML namespace to the
// stand-in controls of this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
