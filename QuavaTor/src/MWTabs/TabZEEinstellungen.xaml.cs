/*
 * Edits holiday and entry time ranges, a holiday color and a short holiday label, all kept as
 * global parameters through Facade.Instance. TabZEEinstellungenLoaded reads each parameter, splits
 * "H:M" strings into hour and minute controls, and falls back to the fixed default times when a
 * value is empty or unparsable; the reset button simply reruns it. SpeichernEeinstellungen writes
 * the values back in a fixed order and throws ApplicationException at the first failed write,
 * which the save button handler logs. The two selection handlers only set a flag that makes the
 * next successful save reload the main window's UM grid.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.DataFlexGrid;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data.Exceptions;
using Color = System.Windows.Media.Color;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using ColorConverter = System.Windows.Media.ColorConverter;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabZEEinstellungen.xaml
    /// </summary>
    public partial class TabZEEinstellungen : System.Windows.Controls.UserControl
    {
        #region Deklarationen
        /// <summary>
        /// Read only by the save path, to reach masterTabUM for the grid reload.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Set to true at the end of each save that writes every value; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool IsSamethingChangedForTagesPlan { get; set; }

        /// <summary>
        /// Holiday defaults are 07:00 to 17:00. Only Hour and Minute of these values are read, so
        /// the January 1 date part has no effect.
        /// </summary>
        public DateTime startFeiernTime { get;}=new DateTime(DateTime.Now.Year, 1, 1, 7, 0, 0);
        public DateTime endFeiernTime { get;}= new DateTime(DateTime.Now.Year, 1, 1, 17, 0, 0);

        /// <summary>
        /// All-day entry defaults are 07:00 to 17:00.
        /// </summary>
        public DateTime startEintrageAllTime { get; } = new DateTime(DateTime.Now.Year, 1, 1, 7, 0, 0);
        public DateTime endEintrageAllTime { get;} = new DateTime(DateTime.Now.Year, 1, 1, 17, 0, 0);

        /// <summary>
        /// Morning entry defaults are 07:00 to 12:00.
        /// </summary>
        public DateTime startEintrageMorningTime { get; } = new DateTime(DateTime.Now.Year, 1, 1, 7, 0, 0);
        public DateTime endEintrageMorningTime { get; } = new DateTime(DateTime.Now.Year, 1, 1, 12, 0, 0);


        /// <summary>
        /// Afternoon entry defaults are 12:00 to 17:00, so by default the morning and afternoon
        /// ranges meet at noon.
        /// </summary>
        public DateTime startEintrageAfternoonTime { get; }= new DateTime(DateTime.Now.Year, 1, 1, 12, 0, 0);
        public DateTime endEintrageAfternoonTime { get; } = new DateTime(DateTime.Now.Year, 1, 1, 17, 0, 0);

        #endregion

        #region Constructor

        public TabZEEinstellungen()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        #endregion

        private void Feiertage_ColorChanged(object sender, EventArgs e)
        {
        }

        #region Feiertage

        private void TxtFeiertageKurzbezeichnung_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Discards unsaved edits by reloading every control from the stored parameters.
        /// </summary>
        private void BtnZuruecksetzen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TabZEEinstellungenLoaded();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Any exception, including the ApplicationException from a failed write, is only logged.
        /// Values written before the failure stay stored.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SpeichernEeinstellungen();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion
        
        /// <summary>
        /// Must run to fill the controls; the constructor does not call it. Every section follows
        /// one pattern: read the string, split on ':', and set the hour and minute controls
        /// separately.
        /// </summary>
        public void TabZEEinstellungenLoaded()
        {
            Facade facade = QuavaTor.Businnes.Facade.Instance;
            #region Feiertage

            #region UnsereFeiertageZeitVon

            // Worked cases: "8:30" gives 8 and 30; "8" gives 8 and the default minute 0; "x:15"
            // gives the default hour 7 and 15; null or blank gives 7 and 0.
            string feiertageZeitVon = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageZeitVon.Description(), true);

            if (!string.IsNullOrWhiteSpace(feiertageZeitVon))
            {
                // Split always returns at least one element, so reading index 0 is safe even when
                // the string has no ':'.
                string[] zeitVon = feiertageZeitVon.Split(':');

                if (double.TryParse(zeitVon[0], out double hourVon))
                    numFeiertaheZeitVon.Value = (hourVon);
                else 
                    numFeiertaheZeitVon.Value = this.startFeiernTime.Hour;

                // The length check guards the index when the stored value holds only an hour.
                if (zeitVon.Length > 1 && double.TryParse(zeitVon[1], out double minuteVon))
                    numFeiertaheZeitMinutenVon.Value = minuteVon;
                else
                    numFeiertaheZeitMinutenVon.Value = this.startFeiernTime.Minute;

            }
            else
            {
                numFeiertaheZeitVon.Value = this.startFeiernTime.Hour;
                numFeiertaheZeitMinutenVon.Value = this.startFeiernTime.Minute;
            }

            #endregion

            #region UnsereFeiertageZeitBis

            // Same parsing as the start time, but falls back to 17:00.
            string feiertageZeitBis = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageZeitBis.Description(), true);

            if (!string.IsNullOrWhiteSpace(feiertageZeitBis))
            {
                string[] zeitBis = feiertageZeitBis.Split(':');

                if (double.TryParse(zeitBis[0], out double hourBis))
                    numFeiertaheZeitBis.Value = (hourBis);
                else
                    numFeiertaheZeitBis.Value = this.endFeiernTime.Hour;

                if (zeitBis.Length > 1 && double.TryParse(zeitBis[1], out double minuteBis))
                    numFeiertaheZeitMinutenBis.Value = minuteBis;
                else
                    numFeiertaheZeitMinutenBis.Value = this.endFeiernTime.Minute;
            }
            else
            {
                numFeiertaheZeitBis.Value = this.endFeiernTime.Hour;
                numFeiertaheZeitMinutenBis.Value = this.endFeiernTime.Minute;
            }

            #endregion

            #region UnsereFeiertageFarbe

            string feiertageFarbe = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageFarbe.Description(), true);
            // The stored color is an ARGB integer, as produced by ToArgb in the save method. A
            // null or non-numeric value makes TryParse fail and selects the default.
            int icolor = 0;

            Color umFeiertageColor;
            if (int.TryParse(feiertageFarbe, out icolor))
            {
                // Splits the integer into its channels, e.g. -1 is 0xFFFFFFFF and becomes A=255,
                // R=255, G=255, B=255, opaque white.
                System.Drawing.Color dcolor = System.Drawing.Color.FromArgb(icolor);
                umFeiertageColor = System.Windows.Media.Color.FromArgb(dcolor.A, dcolor.R, dcolor.G, dcolor.B);

            }
            else
            {
                umFeiertageColor = (Color)ColorConverter.ConvertFromString("#FFFA92"); //DefaultValue = Rgb(255, 250, 146) yellow
            }
            this.colorFeiertage.CurrentColor = new SolidColorBrush(umFeiertageColor);

            #endregion

            #region  UnsereFeiertageKurzbezeichnung
            // A missing label leaves the text box empty. The save method later cuts the label to
            // at most two characters.
            string st = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageKurzbezeichnung.Description(), true);
            if (!string.IsNullOrWhiteSpace(st))
            { 
                this.TxtFeiertageKurzbezeichnung.Text = st;
            }
            else
            {
                this.TxtFeiertageKurzbezeichnung.Text = string.Empty; 
            }
            #endregion

            #endregion
            #region Eintrage

            #region UnsereEintrageAllDayZeitVon

            // The four entry ranges below repeat the holiday parsing, each with its own default
            // pair.
            string EintrageAllDayZeitVon = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAllDayZeitVon.Description(), true);
            if (!string.IsNullOrWhiteSpace(EintrageAllDayZeitVon))
            {
                string[] zeitVon = EintrageAllDayZeitVon.Split(':');

                if (double.TryParse(zeitVon[0], out double hourVon))
                    numEintragAllDayZeitVon.Value = hourVon;
                else
                    numEintragAllDayZeitVon.Value = this.startEintrageAllTime.Hour;

                if (zeitVon.Length > 1 && double.TryParse(zeitVon[1], out double minuteVon))
                    numEintragAllDayZeitMinutenVon.Value = minuteVon;
                else
                    numEintragAllDayZeitMinutenVon.Value = this.startEintrageAllTime.Minute;
            }
            else
            {
                numEintragAllDayZeitVon.Value = this.startEintrageAllTime.Hour;
                numEintragAllDayZeitMinutenVon.Value = this.startEintrageAllTime.Minute;
            }

            #endregion

            #region UnsereEintrageAllDayZeitBis
            string feiertageEintrageAllDayZeitBis = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAllDayZeitBis.Description(), true);

            if (!string.IsNullOrWhiteSpace(feiertageEintrageAllDayZeitBis))
            {
                string[] zeitBis = feiertageEintrageAllDayZeitBis.Split(':');

                if (double.TryParse(zeitBis[0], out double hourBis))
                    numEintragAllDayZeitBis.Value = hourBis;
                else
                    numEintragAllDayZeitBis.Value = this.endEintrageAllTime.Hour;

                if (zeitBis.Length > 1 && double.TryParse(zeitBis[1], out double minuteBis))
                    numEintragAllDayZeitMinutenBis.Value = minuteBis;
                else
                    numEintragAllDayZeitMinutenBis.Value = this.endEintrageAllTime.Minute;
            }
            else
            {
                numEintragAllDayZeitBis.Value = this.endEintrageAllTime.Hour;
                numEintragAllDayZeitMinutenBis.Value = this.endEintrageAllTime.Minute;
            }
            #endregion

            #region UnsereEintrageMorningZeitVon
            string UmEintrageMorningZeitVon = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageMorningZeitVon.Description(), true);

            if (!string.IsNullOrWhiteSpace(UmEintrageMorningZeitVon))
            {
                string[] zeitVon = UmEintrageMorningZeitVon.Split(':');

                if (double.TryParse(zeitVon[0], out double hourVon))
                    numEintragMorningZeitVon.Value = hourVon;
                else
                    numEintragMorningZeitVon.Value = this.startEintrageMorningTime.Hour;


                if (zeitVon.Length > 1 && double.TryParse(zeitVon[1], out double minuteVon))
                    numEintragMorningZeitMinutenVon.Value = minuteVon;
                else
                    numEintragMorningZeitMinutenVon.Value = this.startEintrageMorningTime.Minute;
            }
            else
            {
                numEintragMorningZeitVon.Value = this.startEintrageMorningTime.Hour;
                numEintragMorningZeitMinutenVon.Value = this.startEintrageMorningTime.Minute;
            }
            #endregion

            #region UnsereEintrageMorningZeitBis
            string UmEintrageMorningZeitBis = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageMorningZeitBis.Description(), true);

            if (!string.IsNullOrWhiteSpace(UmEintrageMorningZeitBis))
            {
                string[] zeitBis = UmEintrageMorningZeitBis.Split(':');

                if (double.TryParse(zeitBis[0], out double hourBis))
                    numEintragMorningZeitBis.Value = hourBis;
                else
                    numEintragMorningZeitBis.Value = this.endEintrageMorningTime.Hour;


                if (zeitBis.Length > 1 && double.TryParse(zeitBis[1], out double minuteBis))
                    numEintragMorningZeitMinutenBis.Value = minuteBis;
                else
                    numEintragMorningZeitMinutenBis.Value = this.endEintrageMorningTime.Minute;
            }
            else
            {
                numEintragMorningZeitBis.Value = this.endEintrageMorningTime.Hour;
                numEintragMorningZeitMinutenBis.Value = this.endEintrageMorningTime.Minute;
            }
            #endregion

            #region UnsereEintrageAfternoonZeitVon
            string UmEintrageAfternonZeitVon = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAfternonZeitVon.Description(), true);

            if (!string.IsNullOrWhiteSpace(UmEintrageAfternonZeitVon))
            {
                string[] zeitVon = UmEintrageAfternonZeitVon.Split(':');

                // The same out variable is reused for the minute below; a failed parse there falls
                // to the else branch, so its leftover value is never assigned.
                if (double.TryParse(zeitVon[0], out double dblZeitVon))
                    numEintragAfternonZeitVon.Value = dblZeitVon;
                else
                    numEintragAfternonZeitVon.Value = this.startEintrageAfternoonTime.Hour;


                if (zeitVon.Length > 1 && double.TryParse(zeitVon[1], out dblZeitVon))
                    numEintragAfternonZeitMinutenVon.Value = dblZeitVon;
                else
                    numEintragAfternonZeitMinutenVon.Value = this.startEintrageAfternoonTime.Minute;
            }
            else
            {
                numEintragAfternonZeitVon.Value = this.startEintrageAfternoonTime.Hour;
                numEintragAfternonZeitMinutenVon.Value = this.startEintrageAfternoonTime.Minute;
            }
            #endregion

            #region UnsereEintrageAfternoonZeitBis
            string UmEintrageAfternonZeitBis = facade.GetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAfternonZeitBis.Description(), true);

            if (!string.IsNullOrWhiteSpace(UmEintrageAfternonZeitBis))
            {
                string[] zeitBis = UmEintrageAfternonZeitBis.Split(':');

                if (double.TryParse(zeitBis[0], out double dblZeitBis))
                    numEintragAfternonZeitBis.Value = dblZeitBis;
                else
                    numEintragAfternonZeitBis.Value = this.endEintrageAfternoonTime.Hour;


                if (zeitBis.Length > 1 && double.TryParse(zeitBis[1], out dblZeitBis))
                    numEintragAfternonZeitMinutenBis.Value = dblZeitBis;
                else
                    numEintragAfternonZeitMinutenBis.Value = this.endEintrageAfternoonTime.Minute;
            }
            else
            {
                numEintragAfternonZeitBis.Value = this.endEintrageAfternoonTime.Hour;
                numEintragAfternonZeitMinutenBis.Value = this.endEintrageAfternoonTime.Minute;
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Runs in a fixed order: label check, holiday times, color, label, then the three entry
        /// ranges, then the optional grid reload and the change flag.
        /// </summary>
        private void SpeichernEeinstellungen()
        {
            #region Feiertage

            // A label longer than two characters is shortened, e.g. "Feier" becomes "Fe", and
            // selected. The method then returns without writing anything, so the user has to save
            // again.
            if (TxtFeiertageKurzbezeichnung.Text.Length > 2)
            {
                TxtFeiertageKurzbezeichnung.Text = TxtFeiertageKurzbezeichnung.Text.Substring(0, 2);
                TxtFeiertageKurzbezeichnung.SelectAll();
                return;
            }

            #region TimeFeiertage
            // Built as hour and minute joined by ':' with no zero padding. Whole values 7 and 5
            // give "7:5", which the loader's Split(':') reads back as 7 and 5.
            string value = numFeiertaheZeitVon.Value.ToString() + ":" + numFeiertaheZeitMinutenVon.Value.ToString();

            // A false return stops the save here and throws, so none of the later settings are
            // written.
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageZeitVon.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");


            value = numFeiertaheZeitBis.Value.ToString() + ":" + numFeiertaheZeitMinutenBis.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmFeiertageZeitBis.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");
            #endregion

            #region ColorFeiertage

            // Reverses the load conversion. The default yellow (A=255, R=255, G=250, B=146)
            // becomes 0xFFFFFA92, which is -1390 as an Int32.
            System.Windows.Media.Color wColor = colorFeiertage.CurrentColor.Color;
            System.Drawing.Color color = System.Drawing.Color.FromArgb(
                                                                        (int)wColor.A,
                                                                        (int)wColor.R,
                                                                        (int)wColor.G,
                                                                        (int)wColor.B);
            Int32 iColor = color.ToArgb();

            // Written under a literal key name, not under an UM4GlobaleEinstellung description.
            if (!Facade.Instance.SetGlobalParameter("SCHICHT_FEIERTAGE_BACKGROUND_COLOR", iColor.ToString()))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");
            #endregion

            #region KurzbezeichnungFeiertage        
            // Stores the label that the length check above has already limited to two characters
            // or fewer.
            if (!Facade.Instance.SetGlobalParameter("SCHICHT_FEIERTAGE_KURZBEZEICHNUNG", TxtFeiertageKurzbezeichnung.Text))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");
            #endregion

            #endregion

            #region Eintrage

            #region AllDayTime
            // The all-day, morning and afternoon ranges each write the start first and then the
            // end, using the same "H:M" form.
            value = numEintragAllDayZeitVon.Value.ToString() + ":" + numEintragAllDayZeitMinutenVon.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAllDayZeitVon.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");

            value = numEintragAllDayZeitBis.Value.ToString() + ":" + numEintragAllDayZeitMinutenBis.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAllDayZeitBis.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");
            #endregion

            #region MorningTime
            value = numEintragMorningZeitVon.Value.ToString() + ":" + numEintragMorningZeitMinutenVon.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageMorningZeitVon.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");

            value = numEintragMorningZeitBis.Value.ToString() + ":" + numEintragMorningZeitMinutenBis.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageMorningZeitBis.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");

            #endregion

            #region AfternoonTime
            value = this.numEintragAfternonZeitVon.Value.ToString() + ":" + this.numEintragAfternonZeitMinutenVon.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAfternonZeitVon.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");

            value = numEintragAfternonZeitBis.Value.ToString() + ":" + this.numEintragAfternonZeitMinutenBis.Value.ToString();
            if (!QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(UM4GlobaleEinstellung.UmEintrageAfternonZeitBis.Description(), value))
                throw new ApplicationException("MsgFehlerUmConfigPathSpeichern");
            #endregion

            #endregion

            // Reached only when every write succeeded. If a write throws, the flag stays set, so a
            // later successful save still reloads the grid.
            if (this.isNeedUpdateShadowTable)
            {
                List<ExterneChangedVariant> changedGridMode = new List<ExterneChangedVariant>();
                changedGridMode.Add(ExterneChangedVariant.All);
                // Asks the dispatcher to refresh the main window's UM tab grid with the All
                // variant, so the grid reflects the changed precedence choices.
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.ExterneEventRefresh, changedGridMode, null);
                isNeedUpdateShadowTable = false;
            }

            // Reached only after all settings were written, so a save that returned early or threw
            // does not raise the flag.
            IsSamethingChangedForTagesPlan = true;
        }

        /// <summary>
        /// Set by the two precedence selection handlers and cleared after the save method reloads
        /// the grid. It is not cleared by loading or resetting.
        /// </summary>
        bool isNeedUpdateShadowTable = false;
        /// <summary>
        /// Only marks the grid for a reload on the next save; nothing is written when the selection
        /// changes.
        /// </summary>
        private void SbtnVorrangFeiertage_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.isNeedUpdateShadowTable = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Same as the holiday precedence handler: it only sets the reload flag for the next save.
        /// </summary>
        private void SbtnVorrangSonntag_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.isNeedUpdateShadowTable= true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


    }
}
