/*
 * Shows the logged-in user's inbox and outbox messages together in one list, with filtering,
 * column sorting, a detail view of the selected message and deletion. On load the messages are
 * fetched first, then the sender/recipient checkboxes are restored from user settings, then the
 * user combo box is built from the people who appear in those messages. Filtering never removes
 * items: it sets IsAfterFilterVisible on each message in the shared messages list, and deletion
 * honours that flag. Every filter control reruns Filtering, and the checkbox states are written
 * back to user settings when the window closes.
 */
using Evrolor;
using Evrolor.Common;
using Evrolor.Suite.Core;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndMessages.xaml
    /// </summary>
    public partial class WndMessages : Window
    {
        /// <summary>
        /// Cast from the application's main window; its loggedUser ID drives loading, the exclusion
        /// of the user from the combo box, and which side of a message gets deleted.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Header currently sorted and its arrow adorner, kept so the next header click can remove
        /// the old arrow and detect a repeat click on the same column.
        /// </summary>
        private GridViewColumnHeader listViewSortCol = null;
        private SortAdorner listViewSortAdorner = null;
        public string sortBy;
        ListSortDirection sortDir;
        /// <summary>
        /// Inbox and outbox messages in one list, replaced on every LoadMessages; Filtering and
        /// LoadUsersComboBox iterate it, so they need a prior load.
        /// </summary>
        private UserMessageList messages;

        public WndMessages()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        private void LoadMessages()
        {
            // Detaches the old list before fetching, so the list stays empty rather than stale if
            // a fetch throws.
            lstMessages.ItemsSource = null;
            messages = Facade.Instance.GetUserInboxMessagesLight(mainWindow.loggedUser.ID);
            // Outbox messages are appended to the inbox list, so unsorted order is inbox first,
            // then outbox.
            messages.AddRange(Facade.Instance.GetUserOutboxMessagesLight(mainWindow.loggedUser.ID));
            lstMessages.ItemsSource = messages;
            lstMessages.SelectedItems.Clear();
        }

        /// <summary>
        /// ListViewSorting
        /// </summary>
        private void ListSorting()
        {
            // Cleared first so only one column sorts at a time.
            lstMessages.Items.SortDescriptions.Clear();
            lstMessages.Items.SortDescriptions.Add(new SortDescription(sortBy, sortDir));
        }

        /// <summary>
        /// Sets the picker and its label; a null date shows the localized placeholder. Changing
        /// SelectedDate raises dpVon_SelectedDateChanged, which reruns Filtering.
        /// </summary>
        private void SetVonFilter(DateTime? datum)
        {
            DateTime dt;
            if (datum != null)
            {
                dpVon.SelectedDate = datum;
                dt = dpVon.SelectedDate.Value;
                dpVonText.Text = dt.ToShortDateString();
            }
            else
            {
                dpVon.SelectedDate = null;
                dpVonText.Text = SuiteI18N.Res("DatumsauswahlText");
            }
        }

        /// <summary>
        /// Same as SetVonFilter for the upper bound; the change handler only writes the label for
        /// non-null dates, so the placeholder comes from here.
        /// </summary>
        private void SetBisFilter(DateTime? datum)
        {
            DateTime dt;
            if (datum != null)
            {
                dpBis.SelectedDate = datum.Value;
                dt = dpBis.SelectedDate.Value;
                dpBisText.Text = dt.ToShortDateString();
            }
            else
            {
                dpBis.SelectedDate = null;
                dpBisText.Text = SuiteI18N.Res("DatumsauswahlText");
            }
        }

        private void Filtering()
        {
            // Stays null when the "all" entry (null Tag) is selected, meaning no user restriction.
            ulong? uid = null;
            ComboBoxItem cbItem;
            bool added;
            if (cboUsers.SelectedItem != null)
            {
                cbItem = (ComboBoxItem)cboUsers.SelectedItem;
                if (cbItem.Tag != null)
                {
                    uid = (ulong)cbItem.Tag;
                }
            }

            DateTime dtVon, dtBis;
            // Without a from date, 1900-01-01 serves as an open lower bound.
            if (dpVon.SelectedDate != null) dtVon = dpVon.SelectedDate.Value;
            else dtVon = new DateTime(1900, 1, 1);
            // Makes the to date inclusive: picking day D gives D plus one day minus one tick, the
            // last tick before the next midnight.
            if (dpBis.SelectedDate != null) dtBis = dpBis.SelectedDate.Value.Date.AddDays(1).AddTicks(-1);
            else dtBis = new DateTime(2200, 1, 1);

            foreach (UserMessage msg in messages)
            {
                added = false;
                // A message lacking a sender or recipient is always visible and skips the user and
                // date tests.
                if (msg.FromUser == null || msg.ToUser == null)
                {
                    msg.IsAfterFilterVisible = true;
                }
                else
                {
                    if (uid != null)
                    {
                        // A message passes only if the chosen user is its sender with chkAbsender
                        // ticked, or its recipient with chkEmfaenger ticked. With both unticked,
                        // every two-party message is hidden. A null IsChecked counts as unticked.
                        if ((msg.FromUser.ID == uid && chkAbsender.IsChecked == true) ||
                            (msg.ToUser.ID == uid && chkEmfaenger.IsChecked == true))
                        {
                            added = true;
                        }
                    }
                    else
                    {
                        added = true;
                    }

                    // The date test runs after the user test and overrides it, so an out-of-range
                    // message is hidden even if the user matched.
                    if (msg.MsgDate < dtVon || msg.MsgDate > dtBis)
                    {
                        added = false;
                    }

                    // Writes only when the value differs, so unchanged messages get no property
                    // set.
                    if (msg.IsAfterFilterVisible != added)
                    {
                        msg.IsAfterFilterVisible = added;
                    }
                }
            }

            // The previously shown message may now be hidden, so the selection and detail fields
            // are cleared.
            lstMessages.SelectedItems.Clear();
            txtSubject.Text = "";
            txtMessageValue.Text = "";
        }

        private void LoadChecBoxes()
        {
            bool bCheck;
            // Settings are stored as strings; a missing or unparsable value defaults to ticked.
            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.CBShowMessagesAbsender), out bCheck))
            {
                bCheck = true;
            }
            chkAbsender.IsChecked = bCheck;

            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.CBShowMessagesEmpfaenger), out bCheck))
            {
                bCheck = true;
            }
            chkEmfaenger.IsChecked = bCheck;
        }

        private void LoadUsersComboBox()
        {
            bool bCheck;
            // Chooses the display form: true uses FullName through a cast to User, false uses
            // FullName2; defaults to true.
            if (!bool.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowNameWithVorname), out bCheck))
            {
                bCheck = true;
            }

            ulong? uid = null;
            ComboBoxItem cbItem;
            if (cboUsers.SelectedItem != null)
            {
                cbItem = (ComboBoxItem)cboUsers.SelectedItem;
                if (cbItem.Tag != null)
                {
                    uid = (ulong)cbItem.Tag;
                }
            }
            cboUsers.Items.Clear();

            // Index 0 must stay this "all" entry with a null Tag, because Filtering and
            // cboUsers_SelectionChanged rely on it.
            cbItem = new ComboBoxItem();
            cbItem.Content = SuiteI18N.Res("DialogMessagesLblAlleMitarbeiter");
            cbItem.Tag = null;
            cboUsers.Items.Add(cbItem);

            // Collects each distinct sender and recipient ID in order of first appearance.
            List<ulong> users = new List<ulong>();
            foreach (UserMessage msg in messages)
            {
                if (msg.FromUser != null && !users.Any(l => l == msg.FromUser.ID))
                {
                    users.Add(msg.FromUser.ID);
                }
                if (msg.ToUser != null && !users.Any(l => l == msg.ToUser.ID))
                {
                    users.Add(msg.ToUser.ID);
                }
            }

            foreach (ulong id in users)
            {
                // Skips the logged-in user and any ID for which GetMitarbeiter returns null.
                if (mainWindow.loggedUser.ID != id && Facade.Instance.GetMitarbeiter(id) != null)
                {
                    cbItem = new ComboBoxItem();
                    if (bCheck)
                    {
                        cbItem.Content = ((User)Facade.Instance.GetMitarbeiter(id)).FullName;
                    }
                    else
                    {
                        cbItem.Content = Facade.Instance.GetMitarbeiter(id).FullName2;
                    }
                    cbItem.Tag = id;
                    cboUsers.Items.Add(cbItem);
                }
            }
            // Selecting the "all" entry after Clear raises cboUsers_SelectionChanged, which
            // disables the checkboxes and reruns Filtering on the fresh list.
            cboUsers.SelectedIndex = 0;
        }

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Order matters: the combo box is built from the loaded messages, and the
                // checkboxes are restored before the combo selection triggers Filtering.
                LoadMessages();

                LoadChecBoxes();
                LoadUsersComboBox();
                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Column header click. The header's Tag names the sort property. The sort is ascending
        /// unless the same column is already ascending, so repeated clicks on one column alternate
        /// ascending, descending, ascending; a different column starts ascending.
        /// </summary>
        private void lstMessages_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = (sender as GridViewColumnHeader);
                sortBy = column.Tag.ToString();
                if (listViewSortCol != null)
                {
                    // Removes the previous arrow before a new one is added to the clicked header.
                    AdornerLayer.GetAdornerLayer(listViewSortCol).Remove(listViewSortAdorner);
                }
                sortDir = ListSortDirection.Ascending;
                if (listViewSortCol == column && listViewSortAdorner.Direction == sortDir)
                {
                    sortDir = ListSortDirection.Descending;
                }
                listViewSortCol = column;
                listViewSortAdorner = new SortAdorner(listViewSortCol, sortDir);
                AdornerLayer.GetAdornerLayer(listViewSortCol).Add(listViewSortAdorner);
                ListSorting();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void lstMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // An empty selection leaves the detail fields as they are; Filtering is what
                // clears them.
                if (lstMessages.SelectedItems.Count == 0) return;

                // Only the first selected message is shown.
                UserMessage msg = (UserMessage)lstMessages.SelectedItems[0];
                CalendarEntry ce = msg.CalEntry;

                txtSubject.Text = msg.Subject;
                txtMessageValue.Text = msg.Body;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Also selects messages that the filter hid; deletion skips those.
                lstMessages.SelectAll();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnDelSelItems_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstMessages.SelectedItems.Count == 0) return;

                // The sender-side call passes 2 and the recipient-side call passes 1, so a message
                // the user sent to themselves gets both calls.
                ulong uid = mainWindow.loggedUser.ID;
                foreach (UserMessage msg in lstMessages.SelectedItems)
                {
                    // Hidden messages that were selected, for example by select-all, are not
                    // deleted.
                    if (msg.IsAfterFilterVisible)
                    {
                        if (msg.FromUser != null && msg.FromUser.ID == uid)
                        {
                            Facade.Instance.DeleteUserMailMessage(msg.ID, 2);
                        }
                        if (msg.ToUser != null && msg.ToUser.ID == uid)
                        {
                            Facade.Instance.DeleteUserMailMessage(msg.ID, 1);
                        }
                    }
                }

                // Reloading rebuilds the combo box and resets it to "all", which drops the user
                // filter. The date pickers keep their values and are reapplied through the combo's
                // selection event.
                LoadMessages();
                LoadUsersComboBox();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnResetVon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The picker's change event performs the refilter.
                SetVonFilter(null);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void dpVon_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared date leaves the label alone because SetVonFilter already wrote the
                // placeholder.
                if (dpVon.SelectedDate != null)
                {
                    DateTime dt = dpVon.SelectedDate.Value;
                    dpVonText.Text = dt.ToShortDateString();
                }
                Filtering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void dpBis_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dpBis.SelectedDate != null)
                {
                    DateTime dt = dpBis.SelectedDate.Value;
                    dpBisText.Text = dt.ToShortDateString();
                }
                Filtering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnResetBis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetBisFilter(null);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void cboUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 is the "all" entry, where the sender/recipient checkboxes have no
                // effect, so they are disabled.
                if (cboUsers.SelectedIndex == 0)
                {
                    chkAbsender.IsEnabled = false;
                    chkEmfaenger.IsEnabled = false;
                }
                else
                {
                    chkAbsender.IsEnabled = true;
                    chkEmfaenger.IsEnabled = true;
                }
                Filtering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkAbsender_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Filtering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkEmfaenger_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Filtering();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Saved as "True"/"False" strings that LoadChecBoxes parses back. A null IsChecked
                // would throw here, and the exception is logged.
                Facade.Instance.SetUserSettings(UserSettingsEnum.CBShowMessagesAbsender.ToString(), chkAbsender.IsChecked.Value.ToString());
                Facade.Instance.SetUserSettings(UserSettingsEnum.CBShowMessagesEmpfaenger.ToString(), chkEmfaenger.IsChecked.Value.ToString());
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion
    }
}
