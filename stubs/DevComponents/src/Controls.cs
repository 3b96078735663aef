// Stand-in for DevComponents DotNetBar: its form, button, label, text box and group panel as the plain WinForms controls they extend.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A plain Form; glass is a Windows Aero frame effect, so EnableGlass is only kept.</summary>
    public class Office2007Form : Form
    {
        public bool EnableGlass { get; set; } = true;
    }

    /// <summary>A Button with its image before the text.</summary>
    public class ButtonX : Button
    {
        public ButtonX()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }

        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
    }

    /// <summary>A Label; its image stands at the left.</summary>
    public class LabelX : Label
    {
        public LabelX()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextAlign = ContentAlignment.MiddleRight;
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class TextBoxX : TextBox
    {
        public ElementStyle Border { get; } = new ElementStyle();
    }

    /// <summary>A GroupBox: its Text is the caption above the grouped controls; CanvasColor is its background.</summary>
    public class GroupPanel : GroupBox
    {
        public Color CanvasColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
    }
}
