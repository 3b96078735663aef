/*
 * Holds the most recently loaded TabSuiteEinstellungen instance for access from other code.
 */
namespace QuavaTor.MWTabs
{
    public static class TabSuiteEinstellungenStatic
    {
        public static TabSuiteEinstellungen tabSuiteEinstellungen { get; set; }
    }
}
