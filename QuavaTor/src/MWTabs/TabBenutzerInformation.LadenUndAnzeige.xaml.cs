/*
 * Loads and shows the user information tab of the employee dialog, reading its state from the
 * owning window (mitarbeiterWindow) and its settings from Facade and GlobalCache. The Loaded
 * handler sets button-row and checkbox state and then clears every change flag. The first time the
 * control becomes visible, the IsVisibleChanged handler sets the thread culture, runs the setup
 * helpers in a fixed order and sets the loaded guard. The other members keep the seven per-weekday
 * controls (Monday to Sunday) in step. They cover the overlay grids, the ISO card id display, the
 * start date for recalculation, the working-day calendar and the weekly hours sum.
 * LoadFilterwerteErwDef compares against ErwDefFilterVon and ErwDefFilterBis, so those fields must
 * already be set, as SetInitialFilterValues does.
 */
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Timers;
using EvroLor.UserManagement;
using QuavaTor.Businnes;
using EvroLor.Utils.Data.BL;
using QuavaTor.Common;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;
using System.Windows.Media.Effects;
using Evrolor.Common;
using Evrolor.WPF.Controls;
using Calendar = System.Windows.Controls.Calendar;

namespace QuavaTor.MWTabs
{
  public partial class TabBenutzerInformation : UserControl, INotifyPropertyChanged
  {
    
    /// <summary>
    /// Rebuilds the "from" and "to" filter combo boxes for extended day definitions, but only when
    /// historical working time is active for the user. Otherwise the combos keep whatever source
    /// and selection they had. Each combo then preselects the entry whose ID equals the stored
    /// filter's ID. ErwDefFilterVon and ErwDefFilterBis are read here, so they must not be null
    /// when the call is made.
    /// </summary>
    private void LoadFilterwerteErwDef()
    {
      if (mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
      {

        // initilize Filterwerte

        // von
        VonDefs.Clear();

        // Each entry pairs the enum value, cast to Int32 as its ID, with a label. The label is the
        // localized resource found under the enum member's Description.
        ErwTagesdefinitionFilterElement vonAb = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.vonAnfang,
                                                                   SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.vonAnfang)));

        ErwTagesdefinitionFilterElement vonAnfangDiesenJahres = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.AnfangDiesenJahres,
                                                             SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.AnfangDiesenJahres)));
        ErwTagesdefinitionFilterElement vonAnfangDiesenQuartals = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.AnfangDiesenQuartals,
                                                             SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.AnfangDiesenQuartals)));
        ErwTagesdefinitionFilterElement vonAnfangDiesenMonats = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.AnfangDiesenMonats,
                                                             SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.AnfangDiesenMonats)));
        VonDefs.Add(vonAb);
        VonDefs.Add(vonAnfangDiesenJahres);
        VonDefs.Add(vonAnfangDiesenQuartals);
        VonDefs.Add(vonAnfangDiesenMonats);
        
        // The combo displays each element's Label property, while selection matching below uses
        // the element's ID.
        cboFilterGueltigkeitVon.ItemsSource = VonDefs;
        cboFilterGueltigkeitVon.DisplayMemberPath = "Label";
        // The first entry with a matching ID is selected and the loop stops. If no ID matches,
        // SelectedItem is left as it was.
        foreach (ErwTagesdefinitionFilterElement element in VonDefs)
        {
          if (element.ID == ErwDefFilterVon.ID)
          {
            cboFilterGueltigkeitVon.SelectedItem = element;
            break;
          }

        }


        // bis
        BisDefs.Clear();
        // Builds the "to" list in the same way as the "from" list, using the end-of-range enum
        // values.
        ErwTagesdefinitionFilterElement bisElement1 = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.bisEnde,
                                                                           SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.bisEnde)));
        ErwTagesdefinitionFilterElement bisElement2 = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.EndeDiesenJahres,
                                                                           SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.EndeDiesenJahres)));
        ErwTagesdefinitionFilterElement bisElement3 = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.EndeDiesenQuartals,
                                                                           SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.EndeDiesenQuartals)));
        ErwTagesdefinitionFilterElement bisElement4 = new ErwTagesdefinitionFilterElement((Int32)ErwTagesdefinitionFilter.EndeDiesenMonats,
                                                                           SuiteI18N.Res(EnumUtil.Description(ErwTagesdefinitionFilter.EndeDiesenMonats)));

        BisDefs.Add(bisElement1);
        BisDefs.Add(bisElement2);
        BisDefs.Add(bisElement3);
        BisDefs.Add(bisElement4);

        cboFilterGueltigkeitBis.ItemsSource = BisDefs;
        cboFilterGueltigkeitBis.DisplayMemberPath = "Label";
        // Matching works as for the "from" combo, this time against ErwDefFilterBis.
        foreach (ErwTagesdefinitionFilterElement element in BisDefs)
        {
          if (element.ID == ErwDefFilterBis.ID)
          {
            cboFilterGueltigkeitBis.SelectedItem = element;
            break;
          }

        }
      }
    }
    /// <summary>
    /// Hides the overlay grid of this tab together with the top and bottom overlay grids of the
    /// owning window, so all three always change visibility together.
    /// </summary>
    private void hideVorhang()
    {
      grdVorhang.Visibility = Visibility.Hidden;
      mitarbeiterWindow.grdVorhangTop.Visibility = Visibility.Hidden;
      mitarbeiterWindow.grdVorhangBottom.Visibility = Visibility.Hidden;
    }
    /// <summary>
    /// Shows the same three overlay grids again; this is the counterpart of hideVorhang.
    /// </summary>
    private void showVorhang()
    {
      grdVorhang.Visibility = Visibility.Visible;
      mitarbeiterWindow.grdVorhangTop.Visibility = Visibility.Visible;
      mitarbeiterWindow.grdVorhangBottom.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Returns all seven weekday part-time panels to their closed state: the up arrow is hidden,
    /// the down arrow is shown, and the panel is collapsed. The arrows use Hidden, so they keep
    /// their layout space. The panels use Collapsed, so they give their space back to the layout.
    /// </summary>
    private void CloseAllHistorishPanel()
    {
      optUpMO.Visibility = Visibility.Hidden;
      optDownMO.Visibility = Visibility.Visible;
      controlTeilZeitMO.Visibility = Visibility.Collapsed;

      optUpDI.Visibility = Visibility.Hidden;
      optDownDI.Visibility = Visibility.Visible;
      controlTeilZeitDI.Visibility = Visibility.Collapsed;

      optUpMI.Visibility = Visibility.Hidden;
      optDownMI.Visibility = Visibility.Visible;
      controlTeilZeitMI.Visibility = Visibility.Collapsed;

      optUpDO.Visibility = Visibility.Hidden;
      optDownDO.Visibility = Visibility.Visible;
      controlTeilZeitDO.Visibility = Visibility.Collapsed;

      optUpFR.Visibility = Visibility.Hidden;
      optDownFR.Visibility = Visibility.Visible;
      controlTeilZeitFR.Visibility = Visibility.Collapsed;

      optUpSA.Visibility = Visibility.Hidden;
      optDownSA.Visibility = Visibility.Visible;
      controlTeilZeitSA.Visibility = Visibility.Collapsed;

      optUpSO.Visibility = Visibility.Hidden;
      optDownSO.Visibility = Visibility.Visible;
      controlTeilZeitSO.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Moves the window's maintenance start and rewrite start only to an earlier date, never to a
    /// later one. A null date changes nothing. If no start is set yet, the given date becomes the
    /// start. If a start exists, only a strictly earlier date replaces it; a date two months
    /// earlier replaces it, while an equal or later date does not. Every change also raises the
    /// flags for entry recalculation and shadow table update.
    /// </summary>
    private void SetStartDatesForChange(DateTime? date)
    {
      if (date.HasValue)
      {
        if (mitarbeiterWindow.arbeitszeitPflegenStart.HasValue)
        {
          if (date.Value < mitarbeiterWindow.arbeitszeitPflegenStart.Value)
          {
            mitarbeiterWindow.arbeitszeitPflegenStart =
              Evrolor.Common.DateTimeUtil.Clone((DateTime?)date.Value);

            mitarbeiterWindow.rewriteEntriesStart =
              Evrolor.Common.DateTimeUtil.Clone((DateTime?)date.Value);

            // Both flags are set only when the start actually moved, so an equal or later date
            // triggers no recalculation.
            mitarbeiterWindow.NeedNewEntryCalculation = true;
            mitarbeiterWindow.NeedUpdateShadowTable = true;
          }
        }
        else
        {

          mitarbeiterWindow.arbeitszeitPflegenStart =
            Evrolor.Common.DateTimeUtil.Clone((DateTime?)date.Value);

          mitarbeiterWindow.rewriteEntriesStart =
            Evrolor.Common.DateTimeUtil.Clone((DateTime?)date.Value);
          mitarbeiterWindow.NeedNewEntryCalculation = true;
          mitarbeiterWindow.NeedUpdateShadowTable = true;
        }
      }
    }

    /// <summary>
    /// Runs on every Loaded event, but does nothing in the designer. It sets panel and checkbox
    /// state from the window and the module switches, loads the standard extended definitions into
    /// std, and finally clears every change flag. An exception is logged and not rethrown, so any
    /// steps after the failing one are skipped.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {

        if (DesignerProperties.GetIsInDesignMode(this))
          return;

        // The save-button row is shown only when the user being edited has ID 0. A null
        // SpeichernMitarbeiter or null AbsUser takes the else branch.
        if (mitarbeiterWindow.SpeichernMitarbeiter != null &&
            mitarbeiterWindow.SpeichernMitarbeiter.AbsUser != null &&
            ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID == 0)
        {
            panelForButtons.Visibility = Visibility.Visible;

          // A row height of 0 together with Collapsed leaves no empty gap where the buttons would
          // be.
          rowPanelForButtons.Height = new GridLength(50);
        }
        else
        {
            panelForButtons.Visibility = Visibility.Collapsed;
          rowPanelForButtons.Height = new GridLength(0);
        }


        chkZuschlagAktiv.IsChecked = mitarbeiterWindow.IstZuschlagAktiv;
        // The checkbox value always mirrors the window state, but the checkbox is visible only
        // when surcharges are enabled in the global settings.
        if (GlobalCache.Instance.GlobaleEinstellungen.ZuschlagIsAktiv)
          chkZuschlagAktiv.Visibility = Visibility.Visible;
        else
          chkZuschlagAktiv.Visibility = Visibility.Collapsed;

        chkErwTagesdefinitionenAktiv.IsChecked = mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv;
        // With the historical working time module active, the checkbox can be edited and the help
        // text is collapsed. Otherwise the checkbox is locked, and the help tooltip depends on the
        // current check state.
        if (Facade.Instance.IsHistorischeArbeitszeitenModulAktiviert())
        {
          chkErwTagesdefinitionenAktiv.IsEnabled = true;
          HistArbeitsZeitHelpText.Visibility = Visibility.Collapsed;
        }
        else
        {
          chkErwTagesdefinitionenAktiv.IsEnabled = false;

          if (chkErwTagesdefinitionenAktiv.IsChecked!= null && chkErwTagesdefinitionenAktiv.IsChecked == true)
          {
            // The Ver2 resource is a format string whose {0} placeholder receives a line break.
            HistArbeitsZeitHelpText.ToolTip = string.Format(SuiteI18N.Res("DialogMitarbeiterTab1BoxTeilArbeitZeitHelpToolTipVer2"), System.Environment.NewLine);
          }
          else
          {
            HistArbeitsZeitHelpText.ToolTip = SuiteI18N.Res("DialogMitarbeiterTab1BoxTeilArbeitZeitHelpToolTipVer1");
          }
        }

        chkUrlaubTeilAbzug.IsChecked = mitarbeiterWindow.mitarbeiterOne.IstUrlaubsTeilAbzugAktiv;
        if (Facade.Instance.IsUrlaubsTeilAbzugModulAktiviert())
        {
          chkUrlaubTeilAbzug.IsEnabled = true;
        }
        else
        {
          chkUrlaubTeilAbzug.IsEnabled = false;
        }

        // std is loaded here and again in SetInitialFilterValues, which also uses it.
        std = Facade.Instance.GetStandardErwTagesdefinitionen();


        // Clearing the flags last throws away any flag raised while the controls above were being
        // set, so only later edits mark the form as changed.
        isChangedGruppeStellvertreter = false;
        isChangedActiveDirectory = false;
        isChangedSurName = false;
        isChangedFirstName = false;
        isChangedMiddleName = false;
        isChangeBirthday = false;
        isChangedLoginName = false;
        isChangedPass = false;
        isChangedAppVisible = false;
        isChangedDeputys = false;
        isChangedSubstitutionRequired = false;
        isChangedObligatorySubstitutionNumber = false;
        isChangedIstUrlaubsTeilAbtug = false;
        isChangedMaxArbeitsZeit = false;
        isChangedWorkDays = false;
        isOffLineDataChanged = false;
        isChangeISOCard = false;
        isChangedUserBild = false;
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }
    }
    /// <summary>
    /// Performs the one-time setup the first time the control is Visible, with the loaded field as
    /// the guard. Because loaded is set only after every step succeeds, an exception leaves it
    /// false. The next change to Visible then runs the whole setup again.
    /// </summary>
    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        if (DesignerProperties.GetIsInDesignMode(this))
          return;

        // This checks the control's own Visibility property, not the new value carried in the
        // event arguments.
        if (this.Visibility == Visibility.Visible)
        {
          if (loaded == true)
            return;

          // Setting both cultures on the current thread before the setup calls means any
          // culture-dependent formatting or lookup in them follows the user's UI language.
          CultureInfo language = new CultureInfo(Evrolor.Common.Core.Zeiterfassung.UserSettings.UILanguage);
          Thread.CurrentThread.CurrentUICulture = language;
          Thread.CurrentThread.CurrentCulture = language;

          setCalendarControls();
          SetUIResources();
          SetUIDataTab();
          SetInitialFilterValues();
          SetWorkTime();
          SetUrlaubsTeilTage();
          SetVisibleOfMaxArbeitsZeit();

          LoadIDOCardId();

          displayActiveOrPassive();

          SetUserBild(null, ((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID);

          loaded = true;
        }
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }

    }

    /// <summary>
    /// Shows the user's card id in the reader's configured format and enables the card buttons.
    /// Passing 0, the default, fetches the stored id for the current user. Any other value is shown
    /// as given.
    /// </summary>
    private void LoadIDOCardId(long isoCardId = 0)
    {
      if (isoCardId == 0)
        isoCardId = Facade.Instance.GetISOCardId(((User)mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID);

      string cardReaderFormat = Facade.Instance.GetGlobalParameter(
        EnumUtil.Description(UM4GlobaleEinstellung.ZeiterfCardReaderFormat), true);

      CardIdFormat cardIdFormat;
      bool isBigEndian = false;

      // "true" selects decimal display and "false" selects byte display. Any value that does not
      // parse as a boolean falls back to a hex string.
      if (Boolean.TryParse(cardReaderFormat, out bool isNumberFormat))
      {
        if (isNumberFormat)
          cardIdFormat = CardIdFormat.AsNumber;
        else cardIdFormat = CardIdFormat.AsBytes;
      }
      else
        cardIdFormat = CardIdFormat.AsHexString;

      // A storage-endianness parameter that cannot be parsed is treated as not big endian.
      if (!Boolean.TryParse(Facade.Instance.GetGlobalParameter(
        EnumUtil.Description(UM4GlobaleEinstellung.ZeiterfCardReaderStorageFormatIsBigEndian), true),
        out isBigEndian))
      {
        isBigEndian = false;
      }

      // Only a positive id is formatted, so 0 or a negative id leaves the text box empty.
      if (isoCardId > 0)
      {
        // convert Dez to format
        switch (cardIdFormat)
        {
          case CardIdFormat.AsNumber:
            {
              if (isBigEndian)
              {
                txtIsoCardId.Text = EvroLor.Utils.HexUtil.LongToReverseHexLong(isoCardId).ToString();
              }
              else
              {
                // In the plain number case the decimal value is shown unchanged; for example, 255
                // is shown as "255".
                txtIsoCardId.Text = isoCardId.ToString();
              }

              break;
            }
          case CardIdFormat.AsHexString:
            {
              if (isBigEndian)
              {
                txtIsoCardId.Text = EvroLor.Utils.HexUtil.LongToReverseHex(isoCardId);
              }
              else
              {
                txtIsoCardId.Text = EvroLor.Utils.HexUtil.LongToHex(isoCardId);
              }

              break;
            }
          case CardIdFormat.AsBytes:
            {
              if (isBigEndian)
              {
                txtIsoCardId.Text = EvroLor.Utils.HexUtil.LongToReverseHexByteString(isoCardId);
              }
              else
              {
                // BitConverter.ToString writes the bytes as two-digit hex pairs joined by hyphens.
                txtIsoCardId.Text = BitConverter.ToString(EvroLor.Utils.HexUtil.LongToBytes(isoCardId));
              }

              break;
            }
          default: { break; }
        }
      }
      else
        txtIsoCardId.Text = "";

      //Enable the card control buttons if the card reader is active
      bool isReaderActive = mainWindow.nfcReader != null;
      btnAddIsoCardId.IsEnabled = isReaderActive;
      btnAddDatatoCard.IsEnabled = isReaderActive;
      btnDeleteDataInCard.IsEnabled = isReaderActive;

      // Deleting the id depends only on an id being present, not on whether a reader is connected.
      btnDeleteIsoCardId.IsEnabled = isoCardId > 0;
    }


    /// <summary>
    /// Decides whether the seven per-day partial-leave fields are shown. Historical working time
    /// takes precedence: it calls SetIsAbzugVisibility and hides all seven fields. Without it, the
    /// fields are shown only when partial leave deduction is active for the window.
    /// </summary>
    private void SetUrlaubsTeilTage()
    {
      if (mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv == true)
      {
        SetIsAbzugVisibility();
        numericTeilTageMO.Visibility = Visibility.Collapsed;
        numericTeilTageDI.Visibility = Visibility.Collapsed;
        numericTeilTageMI.Visibility = Visibility.Collapsed;
        numericTeilTageDO.Visibility = Visibility.Collapsed;
        numericTeilTageFR.Visibility = Visibility.Collapsed;
        numericTeilTageSA.Visibility = Visibility.Collapsed;
        numericTeilTageSO.Visibility = Visibility.Collapsed;
      }
      else if(mitarbeiterWindow.IstUrlaubsTeilabzugAktiv)
      {
        numericTeilTageMO.Visibility = Visibility.Visible;
        numericTeilTageDI.Visibility = Visibility.Visible;
        numericTeilTageMI.Visibility = Visibility.Visible;
        numericTeilTageDO.Visibility = Visibility.Visible;
        numericTeilTageFR.Visibility = Visibility.Visible;
        numericTeilTageSA.Visibility = Visibility.Visible;
        numericTeilTageSO.Visibility = Visibility.Visible;
      }
      else
      {
        numericTeilTageMO.Visibility = Visibility.Collapsed;
        numericTeilTageDI.Visibility = Visibility.Collapsed;
        numericTeilTageMI.Visibility = Visibility.Collapsed;
        numericTeilTageDO.Visibility = Visibility.Collapsed;
        numericTeilTageFR.Visibility = Visibility.Collapsed;
        numericTeilTageSA.Visibility = Visibility.Collapsed;
        numericTeilTageSO.Visibility = Visibility.Collapsed;
      }
    }
    /// <summary>
    /// The checkbox and all seven per-day maximum time fields follow the same window flag, so they
    /// are always shown or hidden together.
    /// </summary>
    private void SetVisibleOfMaxArbeitsZeit()
    {
      chkMaxArbeitsZeit.IsChecked = mitarbeiterWindow.IstMaxArbeitsZeitAktiv;
      if (mitarbeiterWindow.IstMaxArbeitsZeitAktiv == true)
      {
        timeMaxArbeitsZeitMO.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitDI.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitMI.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitDO.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitFR.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitSA.Visibility = Visibility.Visible;
        timeMaxArbeitsZeitSO.Visibility = Visibility.Visible;
      }
      else
      {
        timeMaxArbeitsZeitMO.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitDI.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitMI.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitDO.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitFR.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitSA.Visibility = Visibility.Collapsed;
        timeMaxArbeitsZeitSO.Visibility = Visibility.Collapsed;
      }
    }



    /// <summary>
    /// Builds the from/to filter elements from the standard selections stored in the database,
    /// using their IDs only. These elements are what LoadFilterwerteErwDef matches against, and
    /// SetFilters runs after both are set.
    /// </summary>
    private void SetInitialFilterValues()
    {
      std = Facade.Instance.GetStandardErwTagesdefinitionen();

      int INTfilterVon = (int)std.SelectedStandardfilterErwTagesdefVon;
      ErwDefFilterVon = new ErwTagesdefinitionFilterElement(INTfilterVon);
      int INTfilterBis = (int)std.SelectedStandardfilterErwTagesdefBis;
      ErwDefFilterBis = new ErwTagesdefinitionFilterElement(INTfilterBis);
      SetFilters();

    }
    /// <summary>
    /// Discards whatever the user selects in a month calendar and selects the working weekdays
    /// again, so the calendar only displays the weekday setting.
    /// </summary>
    private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        Calendar cal = (Calendar)sender;
        // The handler is detached first, because Clear and every added date raise
        // SelectedDatesChanged again, which would re-enter this method. It is attached again once
        // the selection is rebuilt.
        cal.SelectedDatesChanged -= Calendar_SelectedDatesChanged;

        cal.SelectedDates.Clear();

            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Monday, janain_Montag.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Tuesday, janain_Dienstag.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Wednesday, janain_Mittwoch.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Thursday, janain_Donnerstag.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Friday, janain_Freitag.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Saturday, janain_Samstag.Value);
            AddDaysOfWeekInOneMonth(cal, DayOfWeek.Sunday, janain_Sonntag.Value);

        cal.SelectedDatesChanged += Calendar_SelectedDatesChanged;

      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }
    }

    /// <summary>
    /// Finds the weekday by the slider's control name and records whether that day has no working
    /// time. A value of 0 or less sets IsWorkTimeNull to true, and any positive value sets it to
    /// false. A name not in the list changes nothing.
    /// </summary>
    private void SetIsWorkTimeNull(ArbeitszeitSliderControl control)
    {
      switch (control.Name)
      {
        case "ArbeitszeitSlider_Montag":
          {
            if (control.sliderValue > 0)
            {
              janain_Montag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Montag.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Dienstag":
          {
            if (control.sliderValue > 0)
            {
              janain_Dienstag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Dienstag.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Mittwoch":
          {
            if (control.sliderValue > 0)
            {
              janain_Mittwoch.IsWorkTimeNull = false;
            }
            else
            {
              janain_Mittwoch.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Donnerstag":
          {
            if (control.sliderValue > 0)
            {
              janain_Donnerstag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Donnerstag.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Freitag":
          {
            if (control.sliderValue > 0)
            {
              janain_Freitag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Freitag.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Samstag":
          {
            if (control.sliderValue > 0)
            {
              janain_Samstag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Samstag.IsWorkTimeNull = true;
            }

            break;
          }
        case "ArbeitszeitSlider_Sonntag":
          {
            if (control.sliderValue > 0)
            {
              janain_Sonntag.IsWorkTimeNull = false;
            }
            else
            {
              janain_Sonntag.IsWorkTimeNull = true;
            }

            break;
          }
      }
    }

    /// <summary>
    /// Any text change in a weekday slider marks the working days as changed before updating that
    /// day's no-time flag. A sender that is not a slider throws in the cast, and the error is
    /// logged.
    /// </summary>
    private void ArbeitszeitSlider_ValueChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        isChangedWorkDays = true;
        var control = (ArbeitszeitSliderControl)sender;

        SetIsWorkTimeNull(control);

      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }
    }

    /// <summary>
    /// Forces the calendar straight back to month view whenever the user switches to year or decade
    /// view.
    /// </summary>
    private void monats_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
    {
      try
      {
        (sender as Calendar).DisplayMode = CalendarMode.Month;
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }
    }

    /// <summary>
    /// Switches between per-day hours and one daily value. When checked, only the sliders of
    /// working days are enabled, the daily field is locked, and BerechnenWochSumme gives the weekly
    /// sum. When unchecked, all sliders are locked, the daily field is enabled, and the sum is the
    /// daily value times the number of working days.
    /// </summary>
    private void chkArbeitszeit_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if ((sender as CheckBox).IsChecked.Value == true)
        {
          ArbeitszeitSlider_Montag.IsEnabled = janain_Montag.Value;
          ArbeitszeitSlider_Dienstag.IsEnabled = janain_Dienstag.Value;
          ArbeitszeitSlider_Mittwoch.IsEnabled = janain_Mittwoch.Value;
          ArbeitszeitSlider_Donnerstag.IsEnabled = janain_Donnerstag.Value;
          ArbeitszeitSlider_Freitag.IsEnabled = janain_Freitag.Value;
          ArbeitszeitSlider_Samstag.IsEnabled = janain_Samstag.Value;
          ArbeitszeitSlider_Sonntag.IsEnabled = janain_Sonntag.Value;

          numericUpDownTagearbeitszeit.IsEnabled = false;

          textBlockWochSumme.Text = BerechnenWochSumme().ToString();
        }
        else
        {
          ArbeitszeitSlider_Montag.IsEnabled = false;
          ArbeitszeitSlider_Dienstag.IsEnabled = false;
          ArbeitszeitSlider_Mittwoch.IsEnabled = false;
          ArbeitszeitSlider_Donnerstag.IsEnabled = false;
          ArbeitszeitSlider_Freitag.IsEnabled = false;
          ArbeitszeitSlider_Samstag.IsEnabled = false;
          ArbeitszeitSlider_Sonntag.IsEnabled = false;

          numericUpDownTagearbeitszeit.IsEnabled = true;

          double tagesaebeitszeit;

          tagesaebeitszeit = numericUpDownTagearbeitszeit.ValueDefault();

          // The sum adds the daily value once for each working day; for example, 8 hours with
          // Monday to Friday checked gives 40.
          double arbeitszeitWoch = 0;
          if (janain_Montag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Dienstag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Mittwoch.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Donnerstag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Freitag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Samstag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          if (janain_Sonntag.Value)
          {
            arbeitszeitWoch += tagesaebeitszeit;
          }

          textBlockWochSumme.Text = arbeitszeitWoch.ToString();
        }
      }
      catch (Exception ex)
      {
        AppLogManager.Error(ex);
      }
    }

    /// <summary>
    /// Sets the same active state on the day container and on every part-time definition in it, so
    /// the day and its definitions cannot disagree.
    /// </summary>
    private void changeWorkingDayJaNain(ListTeilZeit teil, bool state)
    {
      foreach (var itemDef in teil.ListPartTime)
      {
        itemDef.Aktiv = state;
      }
      teil.IsAktiv = state;
    }

    /// <summary>
    /// Passes the same definition object to each of the seven weekday part-time controls through
    /// their ExternalAddDefinition method.
    /// </summary>
    private void AddToAllOpenDefinition(Evrolor.Common.ArbeitszeitDefinition newDef)
    {
      controlTeilZeitMO.ExternalAddDefinition(newDef);
      controlTeilZeitDI.ExternalAddDefinition(newDef);
      controlTeilZeitMI.ExternalAddDefinition(newDef);
      controlTeilZeitDO.ExternalAddDefinition(newDef);
      controlTeilZeitFR.ExternalAddDefinition(newDef);
      controlTeilZeitSA.ExternalAddDefinition(newDef);
      controlTeilZeitSO.ExternalAddDefinition(newDef);
    }
  }
}
