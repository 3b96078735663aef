// Stand-in for the Resx markup extension library: {Resx ResxName=..., Key=...} gives the UI text of Key.
using System;
using System.Windows.Markup;
using Evrolor.Suite.Core.Services;

// The XAML uses the extension without a prefix, in the WPF namespace.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "ResxExtension")]

namespace ResxExtension
{
    /// <summary>
    /// The text of Key in the current UI language, from the program's language files (SuiteI18N).
    /// The texts of all dialogs share one file, so ResxName (the resource set) picks nothing.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class Resx : MarkupExtension
    {
        public string ResxName { get; set; }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return SuiteI18N.Res(Key);
        }
    }
}
