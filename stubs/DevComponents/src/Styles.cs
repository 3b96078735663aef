// Stand-in for DevComponents DotNetBar: the style values (ElementStyle and its enumerations) the controls carry; plain WinForms draws them in its own look.
using System.Drawing;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Style choices kept as plain values: enumerations plus ElementStyle, whose properties only
    /// store what is set. Of these, AdvTree.NodeStyle reads just TextColor, applying a non-empty
    /// one as the tree's fore colour.
    /// </summary>
    public enum eCornerType
    {
        Square,
        Rounded
    }

    public enum eButtonColor
    {
        OrangeWithBackground
    }

    public enum eColorSchemePart
    {
        PanelBackground,
        PanelBackground2,
        PanelBorder,
        PanelText
    }

    public enum eDotNetBarStyle
    {
        Office2007,
        StyleManagerControlled
    }

    public enum eStyleBorderType
    {
        Solid
    }

    public enum eStyleTextAlignment
    {
        Near,
        Center
    }

    /// <summary>A named set of look settings for a control or tree node.</summary>
    public class ElementStyle
    {
        public string Name { get; set; }
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public int CornerDiameter { get; set; }
        public Color TextColor { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eColorSchemePart BorderColorSchemePart { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public int BorderTopWidth { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eStyleTextAlignment TextLineAlignment { get; set; }
    }
}
