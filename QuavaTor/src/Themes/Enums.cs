/*
 * Names the colour themes and the keys for theme-dependent colours of panels, group boxes, the
 * grid header and background, buttons in their normal, hover, disabled and pressed states, and the
 * ribbon.
 */
namespace QuavaTor.Themes 
{
    /// <summary>
    /// Default is 0, so an unset ThemesEnum is Default.
    /// </summary>
    public enum ThemesEnum
    {
        Default,
        Green,
        Pink,
        Orange,
        Blue
    }

    /// <summary>
    /// The four numbered button background keys are distinct members, so each one needs its own
    /// entry in a theme.
    /// </summary>
    public enum ThemeKeyEnum
    {
        AllPanelsTop,
        AllPanelsBottom,
        BottomPanelsForButton,
        BottomStatusBarBackgraund,

        GroupBoxBorderBrush,
        FlexGridTopHeadre_TopLine,
        FlexGridTopHeadre_BottomLine,
        FlexGridTopHeadre_DaysLine,
        FlexGridTopHeadre_HeuteTagColor,


        FlexGridUnsichtbarMitarbeiterForeground,

        FlexGridBackground,
        FlexGridPanelsColor,
        ButtonBackgroundColor1,
        ButtonBackgroundColor2,
        ButtonBackgroundColor3,
        ButtonBackgroundColor4,
        ButtonForeground,
        ButtonBorderBrush1,
        ButtonBackgroundIsMouseOverTrue,
        ButtonForegroundIsMouseOverTrue,
        ButtonBorderBrushIsMouseOverTrue,
        ButtonBackgroundIsEnabledFalse,
        ButtonForegroundIsEnabledFalse,
        ButtonBorderBrushIsEnabledFalse,
        ButtonBorderBrushIsIsPressedTrue,

        RibbonBaseBackgroundColor
    }
}
