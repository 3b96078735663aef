using System.Windows.Controls;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// The StackPanel that holds the image buttons of a tool bar.
    /// </summary>
    public class ImgStackPanel : StackPanel
    {
    }
}
