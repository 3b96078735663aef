/*
 * Shows a list of action messages in a dialog and returns the user's answer along with the message
 * types that should not be asked again. The constructor wraps each ActionMessageEX in an
 * ActionMessageObject for the list, and it seeds newDontAsk with every distinct dontAskTyp mapped
 * to No. The caller sets Buttons, OfferResolve, IsShowSkipQuestions or SetShowSkipQuestions, the
 * question and a title before the window loads, because Window_Loaded reads them only once. Each
 * button stores a Response, reduces newDontAsk through SetDontAsk and closes the window. The
 * caller then reads Result and newDontAsk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BO;
using EvroLor.Utils.Data.BL;


using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using System.Windows.Documents;

namespace QuavaTor
{
    public partial class WndActionMessages : Window
    {
        /// <summary>
        /// When true, Window_Loaded shows the collision checkbox unchecked and disables Yes and
        /// Continue until it is ticked.
        /// </summary>
        public bool OfferResolve { get; set; }
        /// <summary>
        /// Ob die Fragen mit dem Haken 'Die letzten 3 gleichen nicht nachfragen' hinter Cancel angezeigt werden sollen.
        /// </summary>
        public bool IsShowSkipQuestions { get; set; }
        /// <summary>
        /// Set only by the Cancel button; it makes SetDontAsk set newDontAsk to null.
        /// </summary>
        private bool isCancel;

        /// <summary>
        /// LoadActions and FillDontAsk both iterate the same list, so a null list throws here.
        /// </summary>
        public WndActionMessages(List<ActionMessageEX> Actions)
        {
            InitializeComponent();
            LoadActions(Actions);
            FillDontAsk(Actions);
        }

        /// <summary>
        /// Liefert, insofern show nicht modal aufgerufen wird, das Ergebnis des Dialogs.
        /// </summary>
        public Response Result
        {
            // Stays No until a button is pressed. If the window is closed another way, Result
            // stays No and newDontAsk keeps every seeded type mapped to No, because SetDontAsk is
            // never called.
            get
            {
                return _result;
            }
        }
        /// <summary>
        /// Wird vom Aufrufer gesetzt.
        /// </summary>
        public ButtonLayout Buttons { get; set; } = ButtonLayout.OKCancel;
        /// <summary>
        /// In diesem Dictionary landen die Nachrichtentypen die nicht mehr angezeigt werden sollen.
        /// Wird vom Aufrufer ausgewertet.
        /// </summary>
        public Dictionary<ActionMessageTyp, Response> newDontAsk = new Dictionary<ActionMessageTyp, Response>();
        /// <summary>
        /// Used as the ItemsSource of the list, so its order is the display order.
        /// </summary>
        public ObservableCollection<Evrolor.Common.ActionMessageObject> Aktionen = new ObservableCollection<Evrolor.Common.ActionMessageObject>();
        private Response _result = Response.No;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // OK shows only for OKCancel. Yes and No show for YesNo, YesNoCancel and
            // YesNoContinue. Cancel shows for YesNoCancel or YesNoContinue, or whenever skip
            // questions are enabled, so with OKCancel alone there is no Cancel button. Skip shows
            // for the two layouts with a third choice, and Continue only for YesNoContinue.
            btnOK.Visibility = (Buttons == ButtonLayout.OKCancel ? Visibility.Visible : Visibility.Collapsed);
            btnNo.Visibility = (Buttons == ButtonLayout.YesNo || Buttons == ButtonLayout.YesNoCancel || Buttons == ButtonLayout.YesNoContinue ? Visibility.Visible : Visibility.Collapsed);
            btnYes.Visibility = (Buttons == ButtonLayout.YesNo || Buttons == ButtonLayout.YesNoCancel || Buttons == ButtonLayout.YesNoContinue ? Visibility.Visible : Visibility.Collapsed);
            btnCancel.Visibility = (IsShowSkipQuestions || Buttons == ButtonLayout.YesNoCancel || Buttons == ButtonLayout.YesNoContinue)?Visibility.Visible : Visibility.Collapsed;
            btnSkip.Visibility = (Buttons == ButtonLayout.YesNoCancel || Buttons == ButtonLayout.YesNoContinue) ? Visibility.Visible : Visibility.Collapsed;
            btnContinue.Visibility = (Buttons == ButtonLayout.YesNoContinue) ? Visibility.Visible : Visibility.Collapsed;
            
            if (OfferResolve)
            {
                ChkAdjustCollisions.Visibility = Visibility.Visible;
                ChkAdjustCollisions.IsChecked= false;
                btnContinue.IsEnabled = false;
                btnYes.IsEnabled= false;
            }

            // The detail area starts hidden, and the selection handler shows it again once an item
            // is selected. The first item is preselected only when there is one, because Items[0]
            // would fail on an empty list.
            GrdInfo.Visibility = Visibility.Collapsed;
            if (Aktionen.Count > 0)
            {
                lstActionsList.SelectedItem = lstActionsList.Items[0];
            }
            if (IsShowSkipQuestions)
            {
                ChkSkipSameQuestions.Visibility = Visibility.Visible;
            }
            else
            {
                ChkSkipSameQuestions.Visibility = Visibility.Collapsed;
            }

            QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);            
        }
        public void SetTitle(string s)
        {
            TxtInfoHeader.Text= s;
        }
        /// <summary>
        /// Write-only: setting it fills the question text and makes the question area visible.
        /// </summary>
        public string Question
        {
            set
            {
                TxtQuestionContent.Text = value;
                GrdQuestion.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Compares only the dates, so an entry from 08:00 to 17:00 on one day uses the single-day
        /// text with three arguments. An entry ending the next day uses the multi-day text with
        /// both dates. Unlike SetTitle(string), this sets the window title, not the header text.
        /// </summary>
        public void SetTitle(CalendarEntry ce)
        {
            if (ce.EntryStart.Date == ce.EntryEnd.Date)
            {
                Title = String.Format(SuiteI18N.Res("DialogActionMessagesActionMessageDisplayEntryTitleSingleDay"), ce.Type.AbsName, ce.User.UserFullName, ce.EntryStart.ToLongDateString());
            }
            else
            {
                Title = String.Format(SuiteI18N.Res("DialogActionMessagesActionMessageDisplayEntryTitleMultiDay"), ce.Type.AbsName, ce.User.UserFullName, ce.EntryStart.ToLongDateString(), ce.EntryEnd.ToLongDateString());
            }
            
        }
        /// <summary>
        /// Überbrueft die Checkbox 'die Letzten drei' anzeigen, wenn die Eintragungen Serientermine oder Enträge einer Gruppe sind.
        /// </summary>
        /// <param name="ce">Ein Calendar Entry</param>
        public void SetShowSkipQuestions(CalendarEntry ce)
        {
            // Only ever switches the option on, never off, and it must be called before the window
            // loads to take effect.
            if (ce.GroupId > 0 || ce.SerialID> 0)
            {
                IsShowSkipQuestions = true;
            }
        }
        /// <summary>
        /// The list is detached from Aktionen while it is cleared and refilled, then attached
        /// again.
        /// </summary>
        private void LoadActions(List<ActionMessageEX> Actions)
        {            
            lstActionsList.ItemsSource = null;
            Aktionen.Clear();
            foreach (ActionMessageEX um4ext in Actions)
            {
                Evrolor.Common.ActionMessageObject ext = new Evrolor.Common.ActionMessageObject(um4ext);
                Aktionen.Add(ext);
            }
            lstActionsList.ItemsSource = Aktionen;
        }

        private void lstActionsList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The guard covers a cleared selection. The cast holds because every item comes from
            // Aktionen.
            if (lstActionsList.SelectedItems.Count > 0)
            {
                TxtInfoContent.Text = ((Evrolor.Common.ActionMessageObject)lstActionsList.SelectedItem).LongText;
                TxtInfoContent.ToolTip = TxtInfoContent.Text;
                GrdInfo.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Adds each type once with the value No, for example three messages of two types give two
        /// entries.
        /// </summary>
        private void FillDontAsk(List<ActionMessageEX> Actions)
        {
            foreach (ActionMessageEX am in Actions)
            {
                if (!newDontAsk.Keys.Contains(am.dontAskTyp))
                {
                    newDontAsk.Add(am.dontAskTyp, Response.No);                
                }
            }
        }
        /// <summary>
        /// Übernimmt die Antwort für die Nachrichtentypen, die nicht mehr nachgefragt werden sollen.
        /// </summary>
        /// <param name="response">Die Antwort</param>
        private void SetDontAsk(Response response)
        {
            // Checked in this order: Cancel yields null, so the caller must expect null. Without
            // the skip option the result is empty. A ticked checkbox maps every collected type to
            // the answer, for example keys A and B with Skip become A to Skip and B to Skip.
            // Otherwise the result is empty.
            if (isCancel)
            {
                newDontAsk = null;
                return;
            }
            if (!IsShowSkipQuestions)
            {
                newDontAsk.Clear();
                return;
            }
            if (ChkSkipSameQuestions.IsChecked == true)
            {
                Dictionary<ActionMessageTyp, Response> dic = new Dictionary<ActionMessageTyp, Response>();
                foreach (ActionMessageTyp key in newDontAsk.Keys)
                {
                    dic.Add(key, response);
                }
                newDontAsk = dic;
            }
            else
            {
                newDontAsk.Clear();
            }
        }
#region Buttons

        /// <summary>
        /// Continue, Yes and OK all report Yes, and Skip reports Skip. No and Cancel both report No
        /// and differ only in newDontAsk being null after Cancel.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            _result = Response.Yes;
            SetDontAsk(_result);
            Close();
        }
        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            _result= Response.Skip;
            SetDontAsk(_result);
            Close();
        }
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            _result = Response.Yes;
            SetDontAsk(_result);
            Close();
        }
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            _result = Response.No;
            SetDontAsk(_result);
            Close();
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            _result = Response.Yes;
            SetDontAsk(_result);
            Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before SetDontAsk runs, or Cancel would behave like No.
            isCancel = true;
            _result = Response.No;
            SetDontAsk(_result);
            Close();
        }
        private void ChkAdjustCollisions_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked is treated as unchecked, so both buttons stay disabled.
            btnContinue.IsEnabled = ChkAdjustCollisions.IsChecked.HasValue && ChkAdjustCollisions.IsChecked.Value;
            btnYes.IsEnabled = ChkAdjustCollisions.IsChecked.HasValue && ChkAdjustCollisions.IsChecked.Value;
        }
#endregion

    }
}
