/*
 * On and Off switches for the hierarchical department choice and for the buttons.
 */
namespace QuavaTor.MWTabs.Tools
{
    public enum EnumAbtAuswahlHierarchischVisible
    {
        On,
        Off
    }

    public enum EnumButtonsVisible
    {
        On,
        Off
    }
}
