/*
 * Checks a calendar entry against the user's other entries in its period, asks the user about
 * collisions, and reshapes colliding entries around it. CheckCalenderEntryPrio loads the period's
 * entries through Facade and keeps the non-deleted ones that collide. It then picks an
 * EnumCheckCalenderEntryPrio outcome from type identity and priority. When a message is needed it
 * goes through CreateEvaluateWarningLevel, which stores an action message via Facade and lets
 * EvaluateWarningLevel read it back and show it in a WndActionMessages dialog. The dontAsk map,
 * filled by UpdateDontAsk and read by SkipDontAsk, carries remembered answers across calls on the
 * same instance. ChangeCalendarEntry cancels blocking entries, saves the parts of them before the
 * new entry, then the entry itself, then the parts after it.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Data.BO;
using EvroLor.Utils.Data.Utils;
using EvroLor.UserManagement;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Evrolor.Common.WPF;
using System.Threading;

namespace QuavaTor.Services
{
    /// <summary>
    /// Its only state is the main window reference and the remembered answers, so one instance
    /// shares its don't-ask choices across every check and dialog it runs.
    /// </summary>
    public class CalendarEntryLocalService
    {
        /// <summary>
        /// Main window of the running application, or null if it is not a MainWindow; it becomes
        /// the owner of the dialogs shown here and supplies masterTabUM for cancelling entries.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Answers the user chose not to be asked again, keyed by message type. SkipDontAsk filters
        /// messages with it and UpdateDontAsk adds to it; once it is set to null, SkipDontAsk makes
        /// every later message check cancel.
        /// </summary>
        private Dictionary<ActionMessageTyp, Response> dontAsk { get; set; } = new Dictionary<ActionMessageTyp, Response>();
        public CalendarEntryLocalService()
        {
            // Application.Current.MainWindow is read on the WPF dispatcher thread, so the service
            // has to be constructed there; the as-cast yields null when the main window is of
            // another class.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Es gilt zu prüfen, ob es in der Zeit vom Start bis zu Ende des angeforderten Antrags einen Eintrag gibt, welcher einer Eintragung im Wege steht. Erfassung wird solange eingelesen bis im Wege stehender Eintrag gefunden wird
        /// Ergebnis dieser Prüfung wird zurückgegeben:
        ///    0: noch nicht definiert
        ///    1: go stop ( Abbruch)
        ///    2: go on (OK)
        ///    3: go add (OK , erzeugt neue Erfassung , welch er lediglich Urlaub erfasst. Ändert also die bestehende Erfassung in Urlaub um
        ///    4: go click ( neuer Eintrag welcher im Wege stand mußte sich durch User Bestätigung ändern)
        ///    5: go mötte ( bestehender Eintrag mit hoher Priorität welcher Urlaubsantrag im Wege steht mußte sich durch User Bestätigung ändern)
        ///    
        /// </summary>
        public EnumCheckCalenderEntryPrio CheckCalenderEntryPrio(EvroLor.Utils.CalendarEntry calendarEntry)
        {
            AppLogManager.Info(String.Format("CalendarEntry, CheckCalenderEntryPrio Start: FoundID({0}), UserId({1}), startDate({2}), endDate({3}), Typ({4}), Status({5}), priority({6})...",
                 calendarEntry.ID, calendarEntry.User.ID, calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName, calendarEntry.ActualStatus, calendarEntry.Type.prioritaet));

            string messageBoxText = string.Empty;
            Console.WriteLine(String.Format("CheckCalenderEntryPrio {0}", calendarEntry.ID));
            bool keinEintragImZeitraum = false;

            List<CalendarEntry> calendarEntriesOfUser;
            using (WaitCursor wc = new WaitCursor())
            {
                // Loads the user's entries between the new entry's start and end; WaitCursor is
                // disposed right after the call, so the busy cursor covers only the load.
                calendarEntriesOfUser = Facade.Instance.GetCalendarEntriesOfUser(calendarEntry.User.ID, calendarEntry.EntryStart, calendarEntry.EntryEnd, true, true, false);
            }

            // A null result is treated as an empty period.
            if (calendarEntriesOfUser == null)
            {
                calendarEntriesOfUser = new List<CalendarEntry>();
            }
            foreach (CalendarEntry tstCE in calendarEntriesOfUser)
            {
                // Matching by ID drops the entry under edit so it cannot collide with itself; the
                // break ends the foreach right after Remove, because continuing to enumerate a
                // List<T> after changing it throws.
                if (tstCE.ID == calendarEntry.ID)
                {
                    //eigenen Eintrag bei Change nicht mit berücksichtigen
                    calendarEntriesOfUser.Remove(tstCE);
                    break;
                }
            }

            List<CalendarEntry> result = new List<CalendarEntry>();

            // Deleted entries are left out; an empty result marks the period as free, which later
            // selects go_add_new instead of go_add.
            foreach (CalendarEntry ceTest in calendarEntriesOfUser)
            {
                if (ceTest.IsDeleted == false)
                {
                    result.Add(ceTest);
                }
            }

            if (result.Count == 0)
            {
                keinEintragImZeitraum = true;
            }

            // The semicolon-separated list of remaining entries is built only for the log line
            // below.
            String ces = String.Empty;
            foreach (CalendarEntry ce in result)
            {
                ces += ce.ToString() + ";";
            }
            AppLogManager.Info(String.Format("In der Zeit zwischen {0} und {1} gefunden: {2}", calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), ces));

            List<CalendarEntry> collidingEntriesOfUser = new List<CalendarEntry>();

            foreach (CalendarEntry ce1 in result)
            {
                // Only entries that collidesWith reports as colliding, with true as its second
                // argument, take part in the priority decision.
                if (calendarEntry.collidesWith(ce1, true))
                {
                    collidingEntriesOfUser.Add(ce1);
                }
            }

            // Any colliding entry of the same type stops the check at once: the message is stored
            // and shown at ERROR level, and the result is go_stop whatever the user clicks.
            foreach (EvroLor.Utils.CalendarEntry ce2 in collidingEntriesOfUser.FindAll(x => x.Type.ID == calendarEntry.Type.ID))
            {
                {
                    AppLogManager.Info(String.Format("CalendarEntry, during that period, they found the 'same' entrytype , FoundID({0}), UserId({1}), startDate({2}), endDate({3}), Typ({4}), Status({5})...",
                         ce2.ID, ce2.User.ID, ce2.EntryStart.ToShortDateString(), ce2.EntryEnd.ToShortDateString(), ce2.Type.AbsName, ce2.ActualStatus));
                    messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryMSGGleicTypInGleichPeriod"), ce2.Type.AbsName, ce2.EntryStart.ToShortDateString(), ce2.EntryEnd.ToShortDateString());
                    CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.ERROR, ActionMessageTyp.ENTRY_SAME_TYPE);
                    AppLogManager.Info(string.Format("CalendarEntry, during that period, they found the 'same' entrytype, dies wird übersprungen"));
                    return EnumCheckCalenderEntryPrio.go_stop;

                }
            }



            // Reached only when no colliding entry shares the new entry's type. Every path through
            // the body returns, so the first colliding entry in list order decides the result.
            foreach (EvroLor.Utils.CalendarEntry ce in collidingEntriesOfUser)
            {
                if (ce.Type.ID == calendarEntry.Type.ID)
                {
                    messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryMsThereTwoEntries"), ce.Type.AbsName);
                    CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.ERROR, ActionMessageTyp.SameEntryType);
                    AppLogManager.Info(messageBoxText);
                    return EnumCheckCalenderEntryPrio.go_stop;
                }

                AppLogManager.Info(String.Format("CalendarEntry, during this period they found 'different' entrytype, FoundID({0}), UserId({1}), startDate({2}), endDate({3}), Typ({4}), Status({5}), priority({6})...",
                 ce.ID, ce.User.ID, ce.EntryStart.ToShortDateString(), ce.EntryEnd.ToShortDateString(), ce.Type.AbsName, ce.ActualStatus, ce.Type.prioritaet));


                // Priority thresholds with examples: a new entry of priority 2 or less, or a
                // blocking entry of priority 2 or less, passes as go_on without a dialog. A
                // blocking entry above 6 that is at least as high as the new one stops it
                // (existing 8 against new 5 gives go_stop). Existing 8 against new 9, or existing
                // 5 against new 4, goes on to ask the user.
                if (calendarEntry.Type.prioritaet <= (decimal)2)
                {
                    AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 2, automatic response: OK"));
                    return EnumCheckCalenderEntryPrio.go_on;
                }
                if (ce.Type.prioritaet <= (decimal)2)
                {
                    //keine CalendarEntry mit Priorität <= 2 im Weg: OK
                    AppLogManager.Info(string.Format("CalendarEntry (existing), during this period they found 'different' entrytype, priority <= 2, automatic response: OK"));
                    return EnumCheckCalenderEntryPrio.go_on;
                }


                // no_prio_defined marks that no decision has been made yet for this colliding
                // entry.
                EnumCheckCalenderEntryPrio collidingEntryProcessed = EnumCheckCalenderEntryPrio.no_prio_defined;

                // The ERROR dialog here only informs; the result is go_stop regardless of the
                // button pressed.
                if (ce.Type.prioritaet > (decimal)6 && ce.Type.prioritaet >= calendarEntry.Type.prioritaet)
                {
                    messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryMsgKannNichtDurch"), ce.Type.AbsName, calendarEntry.Type.AbsName);
                    CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.ERROR, ActionMessageTyp.LowPriNotPossible);
                    //CalendarEntry mit Priorität > 6 im Weg: CANCEL
                    AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority > 6 and greater than or equal, automatic response: CANCEL"));
                    return EnumCheckCalenderEntryPrio.go_stop;

                }
                else
                {
                    //user mit in Entscheidung einbeziehen
                    if (ce.IsCompleted && calendarEntry.BeatragtStatus == "APPLICATION")
                    {
                        // A start equal to the end counts as a single-day entry, so only the start
                        // date goes into the text.
                        if (calendarEntry.EntryStart == calendarEntry.EntryEnd)
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntrySingle"), calendarEntry.EntryStart.ToShortDateString(), ce.Type.AbsName, calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntryMulti"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName);
                        }
                        if (CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.SIENNA, ActionMessageTyp.ChangeEntryType) == Response.CANCEL)
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_stop;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: CANCEL"));
                        }
                        else
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_mötte;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: OK"));
                        }
                    }
                    else if (ce.IsPending && calendarEntry.BeatragtStatus == "APPROVAL")
                    {
                        if (calendarEntry.EntryStart == calendarEntry.EntryEnd)
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntrySingle"), calendarEntry.EntryStart.ToShortDateString(), ce.Type.AbsName, calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntryMulti"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName);
                        }
                        if (CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.SIENNA, ActionMessageTyp.ChangeEntryType) == Response.CANCEL)
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_stop;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: CANCEL"));
                        }
                        else
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_change_pending;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: OK"));
                        }
                    }
                    else if (ce.IsPending && calendarEntry.BeatragtStatus == "APPLICATION")
                    {
                        if (calendarEntry.EntryStart == calendarEntry.EntryEnd)
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntrySingle"), calendarEntry.EntryStart.ToShortDateString(), ce.Type.AbsName, calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntryMulti"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName);
                        }
                        if (CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.SIENNA, ActionMessageTyp.ChangeEntryType) == Response.CANCEL)
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_stop;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: CANCEL"));

                        }
                        else
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_add_pending;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: OK"));
                        }
                    }
                    else if (ce.IsCompleted && calendarEntry.BeatragtStatus == "APPROVAL")
                    {
                        if (calendarEntry.EntryStart == calendarEntry.EntryEnd)
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryMustChangeEntrySingle"), calendarEntry.EntryStart.ToShortDateString(), ce.Type.AbsName, calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryMustChangeEntryMulti"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName);
                        }
                        if (CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.SIENNA, ActionMessageTyp.ChangeEntryType) == Response.CANCEL)
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_stop;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: CANCEL"));
                        }
                        else
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_möte;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: OK"));
                        }
                    }
                    else
                    {
                        if (calendarEntry.EntryStart == calendarEntry.EntryEnd)
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntrySingle"), calendarEntry.EntryStart.ToShortDateString(), ce.Type.AbsName, calendarEntry.Type.AbsName);
                        }
                        else
                        {
                            messageBoxText = string.Format(SuiteI18N.Res("DialogCalendarEntryChangeEntryMulti"), calendarEntry.EntryStart.ToShortDateString(), calendarEntry.EntryEnd.ToShortDateString(), calendarEntry.Type.AbsName);
                        }
                        if (CreateEvaluateWarningLevel(calendarEntry, messageBoxText, EntryCreationWarningLevel.SIENNA, ActionMessageTyp.ChangeEntryType) == Response.CANCEL)
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_stop;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: CANCEL"));
                        }
                        else
                        {
                            collidingEntryProcessed = EnumCheckCalenderEntryPrio.go_möte;
                            AppLogManager.Info(string.Format("CalendarEntry, during this period they found 'different' entrytype, priority <= 6, user response: OK"));
                        }
                    }

                    // Every branch above assigns a value other than no_prio_defined, so this
                    // return is always taken.
                    if (collidingEntryProcessed != EnumCheckCalenderEntryPrio.no_prio_defined)
                    {
                        return collidingEntryProcessed;
                    }
                }
            }

            // Reached only when no colliding entry was found, since the loop above returns on its
            // first pass. A new entry (ID 0) or one without collisions continues as go_on.
            if (calendarEntry.ID == 0)
            {
                return EnumCheckCalenderEntryPrio.go_on;
            }
            else if (collidingEntriesOfUser.Count == 0)
            {
                return EnumCheckCalenderEntryPrio.go_on;
            }

            //keine CalendarEntry im Weg: OK/CANCEL
            if (keinEintragImZeitraum)
            {
                return EnumCheckCalenderEntryPrio.go_add_new;
            }
            else
            {
                return EnumCheckCalenderEntryPrio.go_add;
            }
        }

        /// <summary>
        /// Records a message as an action for the entry's user, or for the logged-in user when the
        /// entry has no user with a non-zero ID, and then shows it. The insert must come first
        /// because EvaluateWarningLevel reads messages back through GetLastActionInfo rather than
        /// receiving them. The dontAskTyp set here is the key SkipDontAsk matches against
        /// remembered answers. Returns the dialog's response.
        /// </summary>
        private Response CreateEvaluateWarningLevel(CalendarEntry calendarEntry, string message, EntryCreationWarningLevel level, ActionMessageTyp actionMessageTyp)
        {
            EvroLor.Utils.ActionMessageEX anAction = new ActionMessageEX();
            if (calendarEntry != null && calendarEntry.User != null && calendarEntry.User.ID != 0)
            {
                anAction.AssociatedUser = calendarEntry.User; 
            }
            else
            {
                anAction.AssociatedUser = Facade.Instance.GetLoggedUser();
            }
            anAction.ShortText = message;
            anAction.LongText = anAction.ShortText;
            // Every message stored here carries go_add, whatever outcome the caller goes on to
            // return.
            anAction.CheckCalenderEntryPrio = EnumCheckCalenderEntryPrio.go_add;
            anAction.dontAskTyp = actionMessageTyp;
            Facade.Instance.InsertActionInfo(anAction);

            // entriesFollow and affectsSeries are false, so an ERROR message gets the CancelOnly
            // layout and the dialog is shown whenever an entry is passed.
            return EvaluateWarningLevel(level, false, false, calendarEntry);
        }

        /// <summary>
        /// Shows the pending action messages in a WndActionMessages dialog and turns the user's
        /// choice into a Response. The level is tested as flags in the order ERROR, IMPORTANT,
        /// SIENNA, so a value with several bits set takes the first match. With no pending
        /// messages, or all of them covered by a remembered non-cancel answer, it returns OK
        /// without a dialog. A remembered CANCEL returns CANCEL.
        /// </summary>
        public Response EvaluateWarningLevel(EntryCreationWarningLevel lvl, bool entriesFollow, bool affectsSeries, CalendarEntry calEntry = null, CollisionTestResults collisions = null, bool msgBox = true, bool isGroupEntries = false)
        {
            List<ActionMessageEX> actions = Facade.Instance.GetLastActionInfo();

            // No messages means there is nothing to confirm.
            if (!actions.Any())
                return Response.OK;

            // SkipDontAsk removes messages the user already answered, so the list is checked for
            // emptiness again afterwards.
            if (!SkipDontAsk(actions))
            {
                return Response.CANCEL;
            }

            if (!actions.Any())
                return Response.OK;

            WndActionMessages amDlg = new WndActionMessages(actions);

            // CANCEL is the default, so an ERROR, IMPORTANT or SIENNA level whose dialog is not
            // shown (series change or no entry given) returns CANCEL.
            Response res = Response.CANCEL;

            // Resolution is offered only when a collision result is passed and allows adjustment.
            bool mayAdjust = (collisions != null && collisions.MayAdjustCollision);

            if ((lvl & (EntryCreationWarningLevel.ERROR)) != EntryCreationWarningLevel.NULL)
            {
                // Errors offer no continue button: CancelResolve when more entries follow,
                // otherwise CancelOnly.
                if (entriesFollow)
                    amDlg.Buttons = ButtonLayout.CancelResolve;
                else
                    amDlg.Buttons = ButtonLayout.CancelOnly;

                if (!affectsSeries && calEntry != null)
                {
                    amDlg.SetTitle(calEntry);
                    amDlg.SetShowSkipQuestions(calEntry);

                    try
                    {
                        // The dialog is owned by the main window so it stays in front of it; any
                        // exception while showing it turns the result into OK.
                        amDlg.Owner = Window.GetWindow(mainWindow);

                        // With msgBox false the dialog is not shown and its Result is read as it
                        // stands.
                        if (msgBox)
                        {
                            amDlg.ShowDialog();
                            // Don't-ask choices made in the dialog are merged into dontAsk before
                            // its result is read.
                            UpdateDontAsk(amDlg.newDontAsk);
                        }
                        res = amDlg.Result;
                    }
                    catch (Exception ex)
                    {
                        res = Response.OK;
                    }


                }
            }
            else if ((lvl & (EntryCreationWarningLevel.IMPORTANT)) != EntryCreationWarningLevel.NULL)
            {
                // When more entries follow, the dialog offers continue and cancel without a
                // question; for a single entry it asks whether to continue creating and logs that
                // question with the entry's data.
                if (entriesFollow)
                    amDlg.Buttons = ButtonLayout.ContinueCancelOnly;
                else
                {
                    amDlg.Buttons = ButtonLayout.ContinueCancel;
                    amDlg.Question = SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation");
                    if (calEntry != null)
                    {
                        AppLogManager.Info(String.Format("CalendarEntry Message1({0}), ID({1}), UserId({2}), startDate({3}), endDate({4}), Typ({5}), Status({6})...", SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation"), calEntry.ID,
                        calEntry.User.ID, calEntry.EntryStart.ToShortDateString(), calEntry.EntryEnd.ToShortDateString(), calEntry.Type.AbsName, calEntry.ActualStatus));
                    }
                }

                amDlg.OfferResolve = mayAdjust;

                if (!affectsSeries && calEntry != null)
                {
                    amDlg.SetTitle(calEntry);
                    amDlg.SetShowSkipQuestions(calEntry);
                    // Unlike the ERROR branch, this dialog is shown without a try block and
                    // regardless of msgBox.
                    amDlg.Owner = Window.GetWindow(mainWindow);
                    amDlg.ShowDialog();
                    UpdateDontAsk(amDlg.newDontAsk); ;
                    res = amDlg.Result;
                }
            }
            else if ((lvl & (EntryCreationWarningLevel.SIENNA)) != EntryCreationWarningLevel.NULL) // siena gold palegoldrod
            {
                if (entriesFollow)
                    amDlg.Buttons = ButtonLayout.ContinueCancelOnly;
                else
                {
                    amDlg.Buttons = ButtonLayout.ContinueCancel;
                    amDlg.Question = SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation");
                    if (calEntry != null)
                    {
                        AppLogManager.Info(String.Format("CalendarEntry Message2({0}), ID({1}), UserId({2}), startDate({3}), endDate({4}), Typ({5}), Status({6})...", SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation"), calEntry.ID,
                        calEntry.User.ID, calEntry.EntryStart.ToShortDateString(), calEntry.EntryEnd.ToShortDateString(), calEntry.Type.AbsName, calEntry.ActualStatus));
                    }
                }

                amDlg.OfferResolve = mayAdjust;
                // The layout is set to ContinueCancel here whatever was chosen above, so
                // entriesFollow only decides whether the question text is set.
                amDlg.Buttons = ButtonLayout.ContinueCancel;

                if (!affectsSeries && calEntry != null)
                {
                    amDlg.SetTitle(calEntry);
                    amDlg.SetShowSkipQuestions(calEntry);
                    amDlg.Owner = Window.GetWindow(mainWindow);
                    amDlg.ShowDialog();
                    UpdateDontAsk(amDlg.newDontAsk); ;
                    res = amDlg.Result;
                }
            }
            else if (amDlg.Aktionen.Count > 0)
            {
                if (!affectsSeries && calEntry != null)
                    amDlg.SetTitle(calEntry);
                if (mayAdjust)
                {
                    if (entriesFollow)
                        amDlg.Buttons = ButtonLayout.ContinueCancelOnly;
                    else
                    {
                        amDlg.Buttons = ButtonLayout.ContinueCancel;
                        amDlg.Question = SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation");
                        if (calEntry != null)
                        {
                            AppLogManager.Info(String.Format("CalendarEntry Message({0}), ID({1}), UserId({2}), startDate({3}), endDate({4}), Typ({5}), Status({6})...", SuiteI18N.Res("DialogCalendarEntryMSGContinueEntryCreation"), calEntry.ID,
                            calEntry.User.ID, calEntry.EntryStart.ToShortDateString(), calEntry.EntryEnd.ToShortDateString(), calEntry.Type.AbsName, calEntry.ActualStatus));
                        }
                    }

                    amDlg.OfferResolve = true;

                    try
                    {
                        amDlg.Owner = Window.GetWindow(mainWindow);

                        if (msgBox)
                        {
                            amDlg.SetShowSkipQuestions(calEntry);
                            amDlg.ShowDialog();
                            UpdateDontAsk(amDlg.newDontAsk);
                        }
                        res = amDlg.Result;
                    }
                    catch (Exception ex)
                    {
                        res = Response.OK;
                    }
                }
                else
                {
                    if (msgBox)
                    {
                        try
                        {
                            // Group entries skip the dialog when its layout is CancelOnly; errors
                            // while showing are ignored and the result stays OK.
                            if (!(isGroupEntries && amDlg.Buttons == ButtonLayout.CancelOnly))
                            {
                                amDlg.SetShowSkipQuestions(calEntry);
                                amDlg.Owner = Window.GetWindow(mainWindow);
                                amDlg.ShowDialog();
                                UpdateDontAsk(amDlg.newDontAsk);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    res = Response.OK;
                }
            }

            else
                res = Response.OK;

            // The dialog is closed on every path before the response is returned.
            amDlg.Close();
            amDlg = null;

            return res;
        }

        /// <summary>
        /// Applies remembered answers to the message list in place. A null map clears the list and
        /// returns false. A remembered CANCEL for any message returns false at once without
        /// removing anything, and EvaluateWarningLevel turns false into CANCEL. Messages with any
        /// other remembered answer are dropped. Example: with dontAsk holding ChangeEntryType→OK, a
        /// list with one ChangeEntryType message becomes empty and the method returns true.
        /// </summary>
        public bool SkipDontAsk(List<ActionMessageEX> actions)
        {
            if (dontAsk == null)
            {
                actions.Clear();
                return false;
            }

            List<ActionMessageEX> toRemove = new List<ActionMessageEX>();
            foreach (ActionMessageEX action in actions)
            {
                if (dontAsk.Keys.Contains(action.dontAskTyp))
                {
                    if (dontAsk[action.dontAskTyp] == Response.CANCEL)
                    {
                        return false;
                    }
                    if (dontAsk.ContainsKey(action.dontAskTyp))
                    {
                        toRemove.Add(action);
                    }
                }
            }
            // Removal waits until enumeration has ended, because changing a List<T> during foreach
            // throws.
            foreach (ActionMessageEX messageBoxText in toRemove)
            {
                actions.Remove(messageBoxText);
            }
            return true;
        }

        /// <summary>
        /// Merges the dialog's new choices into dontAsk. A null argument sets dontAsk to null,
        /// which makes later SkipDontAsk calls cancel. Existing keys are kept, so the first
        /// remembered answer for a message type stays in force. Always returns true.
        /// </summary>
        public bool UpdateDontAsk(Dictionary<ActionMessageTyp, Response> newDontAsk)
        {
            if (newDontAsk == null)
            {
                dontAsk = null;
            }
            else
            {
                foreach (ActionMessageTyp key in newDontAsk.Keys)
                {
                    if (!dontAsk.Keys.Contains(key))
                    {
                        dontAsk.Add(key, newDontAsk[key]);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Erzwungenener Change der Zeiträume. Eintraege im Weg, welche Urlaub od Überstundenausweitung sind werden auf den neuen Zeitraum angepaßt.
        /// - Eintrag ist neu  z.B. Krank
        /// - Eintrag ist Urlaub und neuer Zeitraum beinhaltet diesen
        /// - Eintrag ist ÜL-Ausgleich und neuer Zeitraum beinhaltet diesen
        /// </summary>
        public bool ChangeCalendarEntry(CalendarEntry calendarEntry)
        {
            // ID 0 marks an entry not yet stored; this decides below whether the entry is created
            // before it is set to its requested status.
            bool neuerEintrag = (calendarEntry == null || calendarEntry.ID == 0) ? true : false;

            // messagesReturn is never changed, so the method returns true on every path that does
            // not throw.
            bool messagesReturn = true;
            bool showResultDialog = true;
            List<CalendarEntry> problemCEList = new List<CalendarEntry>();

            // The entries of the new entry's period are loaded again here; nothing from
            // CheckCalenderEntryPrio is passed in.
            CalendarEntryList calenderEntrys = Facade.Instance.GetCalendarEntriesOfUser(calendarEntry.User.ID, calendarEntry.EntryStart, calendarEntry.EntryEnd, true, true, false);
            EvroLor.Utils.CalendarEntry wird_voll_beanspruht_ce = null;

            foreach (CalendarEntry item in calenderEntrys)
            {
                // Skips the entry itself, deleted entries and entries of priority 2 or less, which
                // stay untouched.
                if (item.ID == calendarEntry.ID || item.IsDeleted || item.Type.prioritaet <= 2)
                    continue;
                // When an APPLICATION is requested, completed or pending entries are not split;
                // the last one met is handed to SetCalendarEntry together with the new entry.
                // Every other entry is cancelled at once and kept in problemCEList for splitting.
                if ((item.IsCompleted || item.IsPending) && (calendarEntry.BeatragtStatus == "APPLICATION"))
                {
                    wird_voll_beanspruht_ce = item;
                }
                else
                {
                    bool isChangeModep = false;
                    // The old entry is cancelled before anything is saved; the parts recreated
                    // below are clones with ID 0.
                    mainWindow.masterTabUM.CancelEntry(item.ID, false, false, showResultDialog, isChangeModep);
                    problemCEList.Add(item);
                }
            }
            // Head parts: each cancelled entry is cloned as a new entry ending the day before the
            // new entry starts. Example: old 3rd–10th and new 6th–8th full days gives a head of
            // 3rd–5th. If the new entry starts in the afternoon of the 6th, the head runs 3rd–6th
            // ending in the morning, or becomes a single morning entry if only that day is left.
            foreach (EvroLor.Utils.CalendarEntry item in problemCEList)
            {
                CalendarEntry ceneu = item.DeepClone();
                ceneu.ID = 0;
                ceneu.EntryEnd = calendarEntry.EntryStart.AddDays(-1);
                
                if (calendarEntry.StartNachmittag || calendarEntry.EntryDayTime.ID == "AFTERNOON")
                {
                    ceneu.EntryEnd = ceneu.EntryEnd.AddDays(1);
                    if (ceneu.EntryStart == ceneu.EntryEnd)
                    {
                        ceneu.EntryDayTime = new CalendarEntryDayTime("MORNING", "");
                        ceneu.EndVormittag = false;
                        ceneu.StartNachmittag = false;
                    }
                    else
                    {
                        //bestehender zug wird gekürzt
                        ceneu.EndVormittag = true;
                    }
                }
                else
                {
                    ceneu.EndVormittag = false;
                }

                // A head is saved only if the old entry began before the new one; an old entry
                // starting on the new entry's start day, against a full-day new entry, ends before
                // it starts and is dropped.
                if (ceneu.EntryStart <= ceneu.EntryEnd)
                {
                    using (WaitCursor wc = new WaitCursor())
                    {
                        string msg = "";
                        // The clone's ChangeEntries are cleared before saving. Each part is first
                        // saved as CREATE to get an ID, then, after a 250 ms pause, set to the old
                        // entry's status unless that was blank or CREATE.
                        ceneu.ChangeEntries.Clear();
                        ceneu.ID = Facade.Instance.SetCalendarEntry(ceneu, "CREATE", ref msg, true, false, null, null, showResultDialog, null, true);
                        Thread.Sleep(250);
                        if (!string.IsNullOrWhiteSpace(item.ActualStatus) && item.ActualStatus != "CREATE")
                        {
                            ceneu.ID = Facade.Instance.SetCalendarEntry(ceneu, item.ActualStatus, ref msg, true, false, null, null, showResultDialog, null, true);
                        }
                    }
                }
            }            

            // oldStatus is passed by ref to SetCalendarEntry.
            string oldStatus = "";
            // A new entry is created first when it has no ID and then set to its requested status;
            // a new entry whose requested status is CREATE is not saved by this method. An
            // existing entry is saved with its requested status directly. Both calls pass
            // wird_voll_beanspruht_ce.
            if (neuerEintrag && calendarEntry.BeatragtStatus != "CREATE")
            {
                using (WaitCursor wc = new WaitCursor())
                {
                    if (calendarEntry.ID == 0)
                    {
                        calendarEntry.ID = Facade.Instance.SetCalendarEntry(calendarEntry, "CREATE", ref oldStatus, true, false, null, null, showResultDialog, null, true);
                        Thread.Sleep(250);
                    }
                    calendarEntry.ID = Facade.Instance.SetCalendarEntry(calendarEntry, calendarEntry.BeatragtStatus, ref oldStatus, true, false, null, null, showResultDialog, wird_voll_beanspruht_ce, true);
                }
            }
            else if (!neuerEintrag)
            {
                using (WaitCursor wc = new WaitCursor())
                {
                    calendarEntry.ID = Facade.Instance.SetCalendarEntry(calendarEntry, calendarEntry.BeatragtStatus, ref oldStatus, true, false, null, null, showResultDialog, wird_voll_beanspruht_ce, true);
                }
            }

            // Tail parts are saved after the new entry, each starting the day after the new entry
            // ends. With old 3rd–10th and new 6th–8th the tail is 9th–10th. If the new entry ends
            // in the morning of the 8th, the tail starts on the 8th in the afternoon, or becomes a
            // single afternoon entry if only that day is left.
            foreach (EvroLor.Utils.CalendarEntry item in problemCEList)
            {
                CalendarEntry ceneu = item.DeepClone();
                ceneu.ID = 0;
                ceneu.EntryStart = calendarEntry.EntryEnd.AddDays(1);
                if (calendarEntry.EndVormittag || calendarEntry.EntryDayTime.ID == "MORNING")
                {
                    ceneu.EntryStart = ceneu.EntryStart.AddDays(-1);
                    if (ceneu.EntryStart == ceneu.EntryEnd)
                    {
                        ceneu.EntryDayTime = new CalendarEntryDayTime("AFTERNOON", "");
                        ceneu.EndVormittag = false;
                        ceneu.StartNachmittag = false;
                    }
                    else
                    {
                        //bestehender zug wird gekürzt
                        ceneu.StartNachmittag = true;
                    }
                }
                else
                {
                    ceneu.StartNachmittag = false;
                }

                // A tail is saved only if the old entry ran past the end of the new one.
                if (ceneu.EntryEnd >= ceneu.EntryStart)
                {
                    using (WaitCursor wc = new WaitCursor())
                    {
                        ceneu.ChangeEntries.Clear();
                        string msg = "";
                        ceneu.ID = Facade.Instance.SetCalendarEntry(ceneu, "CREATE", ref msg, true, false, null, null, showResultDialog, null, true);
                        Thread.Sleep(250);
                        if (!string.IsNullOrWhiteSpace(item.ActualStatus) && item.ActualStatus != "CREATE")
                        {
                            ceneu.ID = Facade.Instance.SetCalendarEntry(ceneu, item.ActualStatus, ref msg, true, false, null, null, showResultDialog, null, true);
                        }
                    }
                }
            }

            return messagesReturn;
        }
    }
}
