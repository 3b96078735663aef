/*
 * A WPF tab for the employee dialog that shows a user's details and writes login status back into
 * that dialog. The constructor stores the application's main window and an open WndMitarbeiter,
 * and later methods rely on that dialog reference. A WndMitarbeiter must therefore be open when
 * the control is created. The picture bytes raise change notifications for bindings. The calendar
 * setup limits each month calendar to the current year. Windows SIDs are turned into account
 * names, falling back to the raw string.
 */
using EvroLor.Common;
using EvroLor.UserManagement;
using EvroLor.Utils;
using QuavaTor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Evrolor.Suite.Core.Services;
using NFCSharp;
using Path = System.Windows.Shapes.Path;

namespace QuavaTor.MWTabs
{
    public partial class TabBenutzerInformation : UserControl, INotifyPropertyChanged
    {
        MainWindow mainWindow;
        WndMitarbeiter mitarbeiterWindow;
        private bool loaded;

        private OrgUnitVM _authOrgUnitsVM;
        private DateListCollection sequencialVacationList;
        private string m_NTSID;

        QuavaTor.Common.StandardErwTagesdefinitionen std;

        // Filter
        public ErwTagesdefinitionFilterElement ErwDefFilterVon;
        public ErwTagesdefinitionFilterElement ErwDefFilterBis;

        public bool isChangedGruppeStellvertreter;
        public bool isChangedActiveDirectory;
        public bool isChangedSurName;
        public bool isChangedFirstName;
        public bool isChangedMiddleName;
        public bool isChangeBirthday;
        public bool isChangedLoginName;
        public bool isChangedPass;
        public bool isChangedAppVisible;
        public bool isChangedDeputys;
        public bool isChangedSubstitutionRequired;
        public bool isChangedObligatorySubstitutionNumber;
        public bool isChangedIstUrlaubsTeilAbtug;
        public bool isChangedMaxArbeitsZeit;
        public bool isChangedWorkDays;
        public bool isChangedUserBild;
        public bool isOffLineDataChanged;
        public bool ItKeineZeitBuchungenChanged;
        public bool isChangeISOCard;

        public bool chkErwTagesdefinitionenAktiv_IsChanged;

        public WorkDayList AbteilungworkDays { get; set; }
        public ObservableCollection<QuavaTor.Common.ErwTagesdefinitionFilterElement> VonDefs { get; set; } = new ObservableCollection<QuavaTor.Common.ErwTagesdefinitionFilterElement>();
        public ObservableCollection<QuavaTor.Common.ErwTagesdefinitionFilterElement> BisDefs { get; set; } = new ObservableCollection<QuavaTor.Common.ErwTagesdefinitionFilterElement>();

        private WorkDayList workDays;

        public List<EvroLor.UserManagement.User> deputys { get; set; } = new List<EvroLor.UserManagement.User>();

        private int selectedUnitId;

        public int SelectedUnitId
        {
            get { return selectedUnitId; }
            set { selectedUnitId = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #region User Bild
        /// <summary>
        /// Setting the picture notifies HatUserBild and UserBild so that bindings depending on
        /// whether a picture exists are refreshed together.
        /// </summary>
        public byte[] BildData
        {
            get { return bildData; }
            set
            {
                bildData = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HatUserBild)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UserBild"));
            }
        }
        private byte[] bildData;
        /// <summary>
        /// Any non-null array counts as a picture, including an empty one.
        /// </summary>
        public bool HatUserBild => BildData != null;

        public byte[] UserBildArray;
        #endregion

        EvroLor.UserManagement.OrganisationalUnitList _authOrgUnits = new EvroLor.UserManagement.OrganisationalUnitList();

        double defaultMaxArbeitsZeit = 8;

        public TabBenutzerInformation()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            // If several WndMitarbeiter windows are open, the one enumerated last is kept. If none
            // is open, the field stays null.
            foreach (WndMitarbeiter item in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                mitarbeiterWindow = item;
            }
        }

        /// <summary>
        /// Each child of wrapPanelCalendar is cast to Calendar, so a child of any other type throws
        /// InvalidCastException. The characters after the first five of its Name are parsed as the
        /// month number. For example, a trailing "3" limits that calendar to 1 March 00:00:00
        /// through 31 March 23:59:59 of today's year.
        /// </summary>
        private void setCalendarControls()
        {
            int Jahr = DateTime.Today.Year;
            DateTime lDatum;
            DateTime lDatumEnd;




            foreach (UIElement item in wrapPanelCalendar.Children)
            {
                System.Windows.Controls.Calendar nCalendar = (System.Windows.Controls.Calendar)item;
                // The handler is detached while the bounds change so that any selection change
                // caused by the new range does not reach Calendar_SelectedDatesChanged. It is
                // reattached afterwards.
                nCalendar.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

                int lmonat;

                // A name whose suffix is not an integer from 1 to 12 throws, either in int.Parse
                // or in the DateTime constructor.
                lmonat = int.Parse(nCalendar.Name.Substring(5, nCalendar.Name.Length - 5));
                DateTime startDate = new DateTime(Jahr, lmonat, 1, 0, 0, 0);
                DateTime endDate = startDate.AddMonths(1).AddDays(-1);
                // Ending one second before the next month makes the whole last day displayable.
                endDate = startDate.AddMonths(1).AddSeconds(-1);
                nCalendar.DisplayDateStart = startDate;
                nCalendar.DisplayDateEnd = endDate;

                nCalendar.SelectedDatesChanged += Calendar_SelectedDatesChanged;
            }
        }
        /// <summary>
        /// Returns a tri-state result: null when the employee is hidden or deleted, otherwise true
        /// if any login route is filled. A password counts when it is not empty, even if it is only
        /// whitespace. The Windows user and ISO card count only when they are not blank. The result
        /// is false only when all three are absent.
        /// </summary>
        public bool? UserHasLogin()
        {
            if (mitarbeiterWindow.mitarbeiterOne.IsHidden || mitarbeiterWindow.mitarbeiterOne.IsDeleted)
                return null;

            return !(string.IsNullOrEmpty(pwdPassword.Password) && string.IsNullOrWhiteSpace(txtWindowsUser.Text) && string.IsNullOrWhiteSpace(txtIsoCardId.Text));

        }


        /// <summary>
        /// Maps UserHasLogin onto the dialog's label and icon. An active user gets the Windows-user
        /// icon only when a Windows user is entered. Hidden and deleted users reuse the passive
        /// icon but get a different label. A missing icon resource yields null from
        /// TryFindResource, which clears the icon.
        /// </summary>
        private void displayActiveOrPassive()
        {
            switch (UserHasLogin())
            {
                case true:
                    mitarbeiterWindow.lbllActivePassive.Text = SuiteI18N.Res("DialogMitarbeiterAktiverBenutzer");
                    if (!string.IsNullOrWhiteSpace(txtWindowsUser.Text)) mitarbeiterWindow.pathlActivePassive.Data = (Geometry)mitarbeiterWindow.pathlActivePassive.TryFindResource("AktiverBenutzerWindowsUser");
                    else mitarbeiterWindow.pathlActivePassive.Data = (Geometry)mitarbeiterWindow.pathlActivePassive.TryFindResource("AktiverBenutzerOther");
                    break;
                case false:
                    mitarbeiterWindow.pathlActivePassive.Data = (Geometry)mitarbeiterWindow.pathlActivePassive.TryFindResource("PassivBenutzer");
                    mitarbeiterWindow.lbllActivePassive.Text = SuiteI18N.Res("DialogMitarbeiterPassivBenutzer");
                    break;
                default:
                    //Ausgeblendet
                    mitarbeiterWindow.pathlActivePassive.Data = (Geometry)mitarbeiterWindow.pathlActivePassive.TryFindResource("PassivBenutzer");
                    mitarbeiterWindow.lbllActivePassive.Text = SuiteI18N.Res("DialogMitarbeiterTab1CheckAusgeblendete");
                    break;
            }
        }

        /// <summary>
        /// Resolves a SID string to its NTAccount value through the Windows security API. An empty
        /// string is returned as is. A malformed or unmappable SID makes the constructor or
        /// Translate throw, and the catch returns the input unchanged.
        /// </summary>
        private string GetUserNameBySID(string strSid)
        {
            try
            {
                if (strSid.Length > 0)
                {
                    var _sid = new SecurityIdentifier(strSid);
                    NTAccount nTAccount = (NTAccount)_sid.Translate(typeof(NTAccount));
                    return nTAccount.Value;
                }
                else
                {
                    return strSid.ToString();
                }
            }
            catch
            {
                return strSid.ToString();
            }
        }
    }
}
