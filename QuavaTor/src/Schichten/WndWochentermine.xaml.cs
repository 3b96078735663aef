/*
 * Shows a week grid of 192 quarter-hour rows, 48 hours from the time returned by
 * GetStandardDatumTeilDesZeitprofils, and marks for each weekday the rows that fall inside that
 * day's working time in the given Zeitprofil. Window_Loaded builds one TerminEinheitDef per row,
 * with its time, a BaseTime on every second row and per-day flags, then binds the rows to
 * dgTermine. SynchronizeSelection turns those flags into selected grid cells when the grid loads
 * or its data context changes.
 */
using Evrolor.Common.Core;
using QuavaTor.Businnes;
using QuavaTor.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.Schichten
{
    /// <summary>
    /// Interaktionslogik für WndWochentermine.xaml
    /// </summary>
    public partial class WndWochentermine : Window
    {
        /// <summary>
        /// Starts empty and Window_Loaded appends rows in index order, so each item's Row matches
        /// its position in dgTermine.Items.
        /// </summary>
        public ObservableCollection<TerminEinheitDef> Termine { get; set; } = new ObservableCollection<TerminEinheitDef>();

        public Zeitprofil Zeitprofil { get; set; }

        public WndWochentermine(Zeitprofil zp)
        {
            InitializeComponent();
            Zeitprofil = zp;
        }

        /// <summary>
        /// Steps 15 minutes from the standard time once per index: index 0 gives the start and
        /// index 5 gives the start plus 75 minutes. An index outside 0 to 191 never matches, so all
        /// 192 steps run and the result is the start plus 48 hours.
        /// </summary>
        private DateTime GetUhrzeitFromZelleIdx(int uhrzeitZelleIdx)
        {
            var uhrzeitStandard = Facade.Instance.GetStandardDatumTeilDesZeitprofils();

            var zellenIdxCounter = 0;
            for (zellenIdxCounter = 0; zellenIdxCounter < 192; zellenIdxCounter++)
            {
                if (zellenIdxCounter == uhrzeitZelleIdx)
                {
                    break;
                }

                uhrzeitStandard = uhrzeitStandard.AddMinutes(15);
            }

            return uhrzeitStandard;
        }

        private bool IsTerminSelected(DateTime? von, DateTime? bis, DateTime zelleTime)
        {
            // A slot counts when Von <= slot < Bis, compared as full DateTime values including the
            // date, and a null bound never selects it. With 08:00 to 09:00, the 08:45 slot is
            // selected and the 09:00 slot is not.
            return ((von != null && von <= zelleTime) && (bis != null && bis > zelleTime));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var dicWochentage = new Dictionary<int, bool>();
            var daysOfWeek = new List<DayOfWeek>() {
                DayOfWeek.Monday,
                DayOfWeek.Tuesday,
                DayOfWeek.Wednesday,
                DayOfWeek.Thursday,
                DayOfWeek.Friday,
                DayOfWeek.Saturday,
                DayOfWeek.Sunday
            };

            var sequenceCounter = 0;
            for (var zellenIdxCounter = 0; zellenIdxCounter < 192; zellenIdxCounter++)
            {
                sequenceCounter++;
                var countetTime = GetUhrzeitFromZelleIdx(zellenIdxCounter);

                // Each row gets a fresh map keyed by (int)DayOfWeek, so Sunday is key 0 and Monday
                // is key 1.
                dicWochentage = new Dictionary<int, bool>();

                foreach (var item in daysOfWeek)
                {
                    if (item == DayOfWeek.Monday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZMontag.Von, Zeitprofil.AZMontag.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Tuesday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZDienstag.Von, Zeitprofil.AZDienstag.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Wednesday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZMittwoch.Von, Zeitprofil.AZMittwoch.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Thursday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZDonnerstag.Von, Zeitprofil.AZDonnerstag.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Friday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZFreitag.Von, Zeitprofil.AZFreitag.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Saturday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZSamstag.Von, Zeitprofil.AZSamstag.Bis, countetTime));
                    }
                    if (item == DayOfWeek.Sunday)
                    {
                        dicWochentage.Add((int)item, IsTerminSelected(Zeitprofil.AZSonntag.Von, Zeitprofil.AZSonntag.Bis, countetTime));
                    }
                }

                DateTime? baseTime = null;
                // sequenceCounter reaches 2 on rows 1, 3, 5 and so on, so BaseTime is set at the
                // start plus 15, 45, 75 minutes and so on; all other rows keep null.
                if (sequenceCounter == 2)
                {
                    baseTime = countetTime;
                    sequenceCounter = 0;
                }

                // Row is the index that SynchronizeSelection uses in dgTermine.Items.
                var termin = new TerminEinheitDef()
                {
                    Time = countetTime,
                    BaseTime = baseTime,
                    Name = zellenIdxCounter.ToString(),
                    Row = zellenIdxCounter
                };

                termin.SetSelected(dicWochentage);
                Termine.Add(termin);

                WpfScreen.SettingToSmallScreen(this);
            }

            dgTermine.ItemsSource = Termine;
        }

        private void dgTermine_Loaded(object sender, RoutedEventArgs e)
        {
            SynchronizeSelection();
        }

        private void dgTermine_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SynchronizeSelection();
        }

        /// <summary>
        /// Adds one selected cell per set day flag, with Monday in column 1 through Sunday in
        /// column 7, so column 0 is never selected here. It only adds cells and never clears
        /// earlier ones.
        /// </summary>
        private void SynchronizeSelection()
        {
            foreach (var item in Termine)
            {
                if (item.MontagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[1]));
                }
                if (item.DienstagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[2]));
                }
                if (item.MittwochAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[3]));
                }
                if (item.DonnerstagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[4]));
                }
                if (item.FreitagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[5]));
                }
                if (item.SamstagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[6]));
                }
                if (item.SonntagAusgewaehlt)
                {
                    dgTermine.SelectedCells.Add(new DataGridCellInfo(dgTermine.Items[item.Row], dgTermine.Columns[7]));
                }
            }
        }
    }
}
