/*
 * Selection modes: one user, several users, deputies or departments.
 */
namespace QuavaTor.MWTabs.Tools
{
    public enum EnumSelectUnitUserTyp
    {
        ONE_USER_SELECT,
        USERS_SELECT,
        DEPUTYS_SELECT,
        ABTEILUNGEN_SELECT
    }
}
