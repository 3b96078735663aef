using System.Windows.Markup;

// The program's XAML names the controls by this URI as well as by their clr-namespace.
[assembly: XmlnsDefinition("http://schemas.Evrolor.com/WPF/2010", "Evrolor.WPF.Controls")]
