/*
 * Defines two enums whose first member NULL has value 0, one for action kinds and one for button
 * sets.
 */
namespace QuavaTor.Businnes.Service
{
    public enum AktionTypeEnum
    {
        NULL,
        ENTRYID,
        REQUESTNEWENTRY,
        SUITESTART,
        APPROVAL,
        CANCELATION,
        DISAPPROVAL,
        DEPUTYAPPROVAL,
        DEPUTYDISAPPROVAL
    }

    public enum ButtonTypeEnum
    {
        /// <summary>
        /// NULL is 0, so a ButtonTypeEnum field that is never set holds NULL.
        /// </summary>
        NULL,
        OK,
        YESNO
    }

}
