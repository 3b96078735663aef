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

    /// <summary>A Label whose image stands left of the text.</summary>
    public class LabelX : Label
    {
        private Image image;

        public LabelX()
        {
            TextAlign = ContentAlignment.MiddleLeft;
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        /// <summary>Drawn at the left edge; the text moves right by its width.</summary>
        public new Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Padding = new Padding(value == null ? 0 : value.Width + 2, Padding.Top, Padding.Right, Padding.Bottom);
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
                e.Graphics.DrawImage(image, 0, (Height - image.Height) / 2, image.Width, image.Height);
        }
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
