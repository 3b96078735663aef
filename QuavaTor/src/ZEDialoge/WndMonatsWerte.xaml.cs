/*
 * Shows the per-month Zuschlag hours of one MitarbeiterAbschluss and writes edits back into that
 * record. The constructor stores the record. On Loaded, the window enables its controls by
 * KanAbschlissen and builds every row of stackZsuschlag in code through FillZuschlag. Both buttons
 * call TempSave, which rebuilds a ZuschlagWerte from the TimePickers found in that panel by a
 * recursive logical-tree walk. It stores that object, with the comment text, in
 * mitarbeiter.UeWerte. GetZuschlag reads only the pickers the last FillZuschlag created, so a save
 * reflects exactly the rows that fill produced.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using Evrolor.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaction logic for WndMonatsWerte.xaml
    /// </summary>
    public partial class WndMonatsWerte : Window
    {
        /// <summary>
        /// Record this window reads from and writes into. Window_Loaded, TempSave and GetZuschlag
        /// all dereference it, and any resulting exception ends up only in the log.
        /// </summary>
        public MitarbeiterAbschluss mitarbeiter { get; set; }

        /// <summary>
        /// Stores the record. If InitializeComponent throws, the exception is only logged and the
        /// assignment after it is skipped, so the window still exists but mitarbeiter stays null.
        /// </summary>
        public WndMonatsWerte(MitarbeiterAbschluss mitarbeiter)
        {
            try
            {
                InitializeComponent();
                this.mitarbeiter = mitarbeiter;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Runs after the XAML controls exist, so they can be touched safely. When KanAbschlissen
        /// is false, both buttons, the comment box and the whole Zuschlag panel are disabled, and
        /// in WPF that also disables the pickers inside the panel. An exception, including one from
        /// a null mitarbeiter, is logged and can leave the panel partly built.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The comment is read from the record itself, but TempSave writes it into
                // UeWerte.Kommentar, so the two fields can differ after a save.
                TxtKommentar.Text = mitarbeiter.Kommentar;
                btnUebernehmen.IsEnabled = mitarbeiter.KanAbschlissen;
                btnSpeichern.IsEnabled = mitarbeiter.KanAbschlissen;
                stackZsuschlag.IsEnabled = mitarbeiter.KanAbschlissen;
                TxtKommentar.IsEnabled = mitarbeiter.KanAbschlissen;
                // Zuschläge
                FillZuschlag(mitarbeiter);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Stores the current values into the record and keeps the window open; errors are logged,
        /// not shown to the user.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TempSave();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves, then closes. If TempSave throws, Close is skipped and the window stays open with
        /// the error only logged.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TempSave();
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the window state into mitarbeiter.UeWerte, which must be non-null or the caller's
        /// catch logs the exception. The Zuschlag values are replaced by a freshly built
        /// ZuschlagWerte rather than merged into the existing one.
        /// </summary>
        private void TempSave()
        {
            mitarbeiter.UeWerte.ZuschlagWerte = GetZuschlag();
            mitarbeiter.UeWerte.Kommentar = TxtKommentar.Text;

            // Every save clears StandardkontoAktuellNew, whether or not any value changed.
            mitarbeiter.StandardkontoAktuellNew = null;
        }


        /// <summary>
        /// Rebuilds the panel from scratch. It adds a header row, one read-only picker row per
        /// monthly Zuschlag entry, then six summary rows ending with the total. Each row is a
        /// horizontal StackPanel with a 150-pixel label followed by a first and a second value
        /// column.
        /// </summary>
        void FillZuschlag(MitarbeiterAbschluss mitarbeiter)
        {
            MonatsAllWerte monatsWerte = mitarbeiter.UeWerte;

            // Clearing first stops repeated calls from stacking duplicate rows. On a null UeWerte
            // or ZuschlagWerte the panel stays empty, so GetZuschlag later finds no pickers and
            // returns an empty ZuschlagWerte.
            stackZsuschlag.Children.Clear();
            if (monatsWerte == null)
            {
                return;
            }

            ZuschlagWerte zuschlagWerte = monatsWerte.ZuschlagWerte;
            if (zuschlagWerte == null)
            {
                return;
            }

            // Header
            double width = 42;

            // width is the left margin of a row's second value column. At 42 it follows a 47-pixel
            // first value with a 3-pixel right margin, placing the second column at 150 + 47 + 3 +
            // 42 = 242 pixels.
            string TxtHoursKurz = SuiteI18N.Res("TxtHoursKurz");

            // Header labels use fixed widths of 150, 95 and 95; the value rows below approximate
            // these columns with their own widths and margins.
            StackPanel stackHdr = new StackPanel();
            stackHdr.Orientation = Orientation.Horizontal;
            stackHdr.Margin = new Thickness(0, 5, 0, 5);
            stackHdr.Height = 22;

            TextBlock lblProz = new TextBlock();
            lblProz.Text = SuiteI18N.Res("DialogEinstellungenGlobalGroupHeaderExtraBezahlung") + " (" + TxtHoursKurz + ")";
            lblProz.Margin = new Thickness(0, 0, 0, 0);
            lblProz.Width = 150;
            lblProz.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackHdr.Children.Add(lblProz);

            TextBlock lblWithTax = new TextBlock();
            lblWithTax.Text = SuiteI18N.Res("TxtMitSteuern");
            lblWithTax.Margin = new Thickness(0, 0, 0, 0);
            lblWithTax.Width = 95;
            lblWithTax.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackHdr.Children.Add(lblWithTax);

            TextBlock lblWithOutTax = new TextBlock();
            lblWithOutTax.Text = SuiteI18N.Res("TxtOhneSteuern");
            lblWithOutTax.Margin = new Thickness(0, 0, 0, 0);
            lblWithOutTax.Width = 95;
            lblWithOutTax.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackHdr.Children.Add(lblWithOutTax);

            stackZsuschlag.Children.Add(stackHdr);

            #region Zuschlag Zeilen


            // Rows are added in Position order. Entries whose Period is not monat are skipped, so
            // they get no picker and GetZuschlag never sees them.
            var zuschlagWert = zuschlagWerte.GetValuesOfMonatOfProzent();
            foreach (ZuschlagProTag values in zuschlagWert.OrderBy(z => z.Position).ToList())
            {
                // Zeilen für die Zusaetzlichen Zuschlagsarten
                if (values.Period == ZuschlagPeriod.monat )
                {
                    StackPanel stackZSRow = new StackPanel();
                    stackZSRow.Orientation = Orientation.Horizontal;
                    stackZSRow.Height = 22;

                    TextBlock lblZs = new TextBlock();
                    lblZs.Width = 150;
                    lblZs.Text = SuiteI18N.Res("LblZuschlag_" + values.Comb.ToString());
                    lblZs.Margin = new Thickness(0, 0, 0, 0);
                    lblZs.VerticalAlignment = VerticalAlignment.Center;
                    stackZSRow.Children.Add(lblZs);

                    // A taxed entry puts its picker right after the label, in the first column. A
                    // tax-free entry leaves the first column empty and shifts its picker by a
                    // 95-pixel margin to 150 + 95 = 245 pixels, near the second column's 242. The
                    // width variable carries that margin into the following if block.
                    if (values.IsTaxFree)
                    {
                        width = 95;
                    }
                    else
                    {
                        // Pickers are read-only and hold hours as a double taken from TotalHours,
                        // so 1 h 30 min becomes 1.5. The Tag keeps the ZuschlagComb that
                        // GetZuschlag casts back to look up the settings.
                        TimePicker TmepickerZs = new TimePicker();
                        TmepickerZs.Value = values.Value.TotalHours;
                        TmepickerZs.isDaysControl = false;
                        TmepickerZs.Tag = values.Comb;
                        TmepickerZs.Height = 18;
                        TmepickerZs.Width = 50;
                        TmepickerZs.VerticalAlignment = VerticalAlignment.Center;
                        TmepickerZs.IsReadOnly = true;
                        stackZSRow.Children.Add(TmepickerZs);

                        width = 42;
                    }

                    if (values.IsTaxFree)
                    {
                        TimePicker TmepickerZsTaxFree = new TimePicker();
                        TmepickerZsTaxFree.Value = values.Value.TotalHours;
                        TmepickerZsTaxFree.isDaysControl = false;
                        TmepickerZsTaxFree.Tag = values.Comb;
                        TmepickerZsTaxFree.Height = 18;
                        TmepickerZsTaxFree.Width = 50;
                        TmepickerZsTaxFree.Margin = new Thickness(width, 0, 0, 0);
                        TmepickerZsTaxFree.VerticalAlignment = VerticalAlignment.Center;
                        TmepickerZsTaxFree.IsReadOnly = true;
                        stackZSRow.Children.Add(TmepickerZsTaxFree);
                    }

                    stackZsuschlag.Children.Add(stackZSRow);
                }
            }

            #endregion Zuschlag Zeilen


            #region  StackResult

            // Konten
            width = 42;
            // width was reset to 42 just before this because the loop may have left it at 95.
            // Every summary row uses it as the margin of its second column.
            StackPanel stackRes = new StackPanel();
            stackRes.Orientation = Orientation.Horizontal;
            stackRes.Height = 22;

            TextBlock lblResZwSaldo = new TextBlock();
            lblResZwSaldo.Width = 150;
            lblResZwSaldo.Text = SuiteI18N.Res("DialogMonatsabschlussBezeichnungZwischensaldo");
            lblResZwSaldo.Margin = new Thickness(0, 0, 0, 0);
            lblResZwSaldo.VerticalAlignment = VerticalAlignment.Center;
            lblResZwSaldo.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackRes.Children.Add(lblResZwSaldo);

            // Column one uses GetSumOfMonatOfProzent(..., false) and column two the same call with
            // true; the month balance and total rows below keep the same split.
            TextBlock lblResZwSaldoWithOutSteuer = new TextBlock();
            lblResZwSaldoWithOutSteuer.Text =
                TimeSpanUtil.getTimespanFormatted(zuschlagWerte.GetSumOfMonatOfProzent(mitarbeiter.month, false), false);
            lblResZwSaldoWithOutSteuer.Height = 18;
            lblResZwSaldoWithOutSteuer.Width = 47;
            lblResZwSaldoWithOutSteuer.Margin = new Thickness(0, 2, 3, 0);
            lblResZwSaldoWithOutSteuer.VerticalAlignment = VerticalAlignment.Center;
            lblResZwSaldoWithOutSteuer.HorizontalAlignment = HorizontalAlignment.Right;
            lblResZwSaldoWithOutSteuer.TextAlignment = TextAlignment.Right;
            lblResZwSaldoWithOutSteuer.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackRes.Children.Add(lblResZwSaldoWithOutSteuer);

            TextBlock lblResZwSaldoWithSteuer = new TextBlock();
            lblResZwSaldoWithSteuer.Text =
                TimeSpanUtil.getTimespanFormatted(zuschlagWerte.GetSumOfMonatOfProzent(mitarbeiter.month, true), false);
            lblResZwSaldoWithSteuer.Height = 18;
            lblResZwSaldoWithSteuer.Width = 47;
            lblResZwSaldoWithSteuer.Margin = new Thickness(width, 2, 3, 0);
            lblResZwSaldoWithSteuer.VerticalAlignment = VerticalAlignment.Center;
            lblResZwSaldoWithSteuer.HorizontalAlignment = HorizontalAlignment.Right;
            lblResZwSaldoWithSteuer.TextAlignment = TextAlignment.Right;
            lblResZwSaldoWithSteuer.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackRes.Children.Add(lblResZwSaldoWithSteuer);

            stackZsuschlag.Children.Add(stackRes);

            // Zuschlaege
            StackPanel stackZsZA = new StackPanel();
            stackZsZA.Orientation = Orientation.Horizontal;
            stackZsZA.Height = 26;

            TextBlock lblDeductedZsValue = new TextBlock();
            lblDeductedZsValue.Width = 150;
            lblDeductedZsValue.Text = SuiteI18N.Res("TxtZuschlagsBetahlungEntrys");
            lblDeductedZsValue.Margin = new Thickness(0, 0, 0, 0);
            lblDeductedZsValue.VerticalAlignment = VerticalAlignment.Center;
            stackZsZA.Children.Add(lblDeductedZsValue);

            // A zero amount adds no TextBlock, so the cell stays blank instead of showing zero.
            // The stored doubles are hours, turned into a TimeSpan for formatting, so 2.25 becomes
            // 2 h 15 min.
            if (monatsWerte.ZuschlageZahlungTax != 0)
            {
                TextBlock paramResValue = new TextBlock();
                paramResValue.Text = TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(monatsWerte.ZuschlageZahlungTax), false);
                paramResValue.Height = 18;
                paramResValue.Width = 47;
                paramResValue.Margin = new Thickness(0, 2, 3, 0);
                paramResValue.VerticalAlignment = VerticalAlignment.Center;
                paramResValue.HorizontalAlignment = HorizontalAlignment.Right;
                paramResValue.TextAlignment = TextAlignment.Right;
                stackZsZA.Children.Add(paramResValue);
            }

            // This cell sets its own 42-pixel left margin, so it lands in the second column only
            // when the first cell exists. If ZuschlageZahlungTax is zero, it sits at 150 + 42 =
            // 192 pixels instead.
            if (monatsWerte.ZuschlageZahlungTaxFree != 0)
            {
                TextBlock paramResValue = new TextBlock();
                paramResValue.Text = TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(monatsWerte.ZuschlageZahlungTaxFree), false);
                paramResValue.Height = 18;
                paramResValue.Width = 47;
                paramResValue.Margin = new Thickness(width, 2, 3, 0);
                paramResValue.VerticalAlignment = VerticalAlignment.Center;
                paramResValue.HorizontalAlignment = HorizontalAlignment.Right;
                paramResValue.TextAlignment = TextAlignment.Right;
                stackZsZA.Children.Add(paramResValue);
            }

            stackZsuschlag.Children.Add(stackZsZA);

            // Zuschlagsimperation
            StackPanel stackZsZAI = new StackPanel();
            stackZsZAI.Orientation = Orientation.Horizontal;
            stackZsZAI.Height = 26;

            TextBlock lblUsedforOtValue = new TextBlock();
            lblUsedforOtValue.Width = 150;
            lblUsedforOtValue.Text = SuiteI18N.Res("TxtZuschlagsZuUberstundenEntrys");
            lblUsedforOtValue.Margin = new Thickness(0, 0, 0, 0);
            lblUsedforOtValue.VerticalAlignment = VerticalAlignment.Center;
            stackZsZAI.Children.Add(lblUsedforOtValue);

            // Same pattern as the row above: each nonzero hour value gets a right-aligned cell,
            // and zero leaves the cell out.
            if (monatsWerte.UeberstundenAusZuschlageTax != 0)
            {
                TextBlock paramResValue = new TextBlock();
                paramResValue.Text = TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(monatsWerte.UeberstundenAusZuschlageTax), false);
                paramResValue.Height = 18;
                paramResValue.Width = 47;
                paramResValue.Margin = new Thickness(0, 2, 3, 0);
                paramResValue.VerticalAlignment = VerticalAlignment.Center;
                paramResValue.HorizontalAlignment = HorizontalAlignment.Right;
                paramResValue.TextAlignment = TextAlignment.Right;
                stackZsZAI.Children.Add(paramResValue);
            }

            if (monatsWerte.UeberstundenAusZuschlageTaxFree != 0)
            {
                TextBlock paramResValue = new TextBlock();
                paramResValue.Text = TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(monatsWerte.UeberstundenAusZuschlageTaxFree), false);
                paramResValue.Height = 18;
                paramResValue.Width = 47;
                paramResValue.Margin = new Thickness(width, 2, 3, 0);
                paramResValue.VerticalAlignment = VerticalAlignment.Center;
                paramResValue.HorizontalAlignment = HorizontalAlignment.Right;
                paramResValue.TextAlignment = TextAlignment.Right;
                stackZsZAI.Children.Add(paramResValue);
            }

            stackZsuschlag.Children.Add(stackZsZAI);

            // Monatseinnahmen
            StackPanel stackMonEinn = new StackPanel();
            stackMonEinn.Orientation = Orientation.Horizontal;
            stackMonEinn.Height = 22;

            TextBlock lblMonthIncome = new TextBlock();
            lblMonthIncome.Width = 150;
            lblMonthIncome.Text = SuiteI18N.Res("TxtMonthBalance");
            lblMonthIncome.Margin = new Thickness(0, 0, 0, 0);
            lblMonthIncome.VerticalAlignment = VerticalAlignment.Center;
            lblMonthIncome.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackMonEinn.Children.Add(lblMonthIncome);

            // Each column's month balance is its sum minus that column's deductions: column one
            // subtracts the Tax payment and Tax overtime, column two the TaxFree ones. With a sum
            // of 10 h, ZuschlageZahlungTax 2 and UeberstundenAusZuschlageTax 1.5, column one shows
            // 10 − 3.5 = 6.5 h. The result goes negative when the deductions exceed the sum.
            TimeSpan timeSpan = zuschlagWerte.GetSumOfMonatOfProzent(mitarbeiter.month, false) - 
                TimeSpan.FromHours(monatsWerte.ZuschlageZahlungTax + monatsWerte.UeberstundenAusZuschlageTax);
            TimeSpan timeSpanWithSteuer = zuschlagWerte.GetSumOfMonatOfProzent(mitarbeiter.month, true) - 
                TimeSpan.FromHours(monatsWerte.ZuschlageZahlungTaxFree + monatsWerte.UeberstundenAusZuschlageTaxFree);

            TextBlock paramResValueWithout = new TextBlock();
            paramResValueWithout.Text = TimeSpanUtil.getTimespanFormatted(timeSpan, false);
            paramResValueWithout.Height = 18;
            paramResValueWithout.Width = 47;
            paramResValueWithout.Margin = new Thickness(0, 2, 3, 0);
            paramResValueWithout.VerticalAlignment = VerticalAlignment.Center;
            paramResValueWithout.HorizontalAlignment = HorizontalAlignment.Right;
            paramResValueWithout.TextAlignment = TextAlignment.Right;
            paramResValueWithout.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackMonEinn.Children.Add(paramResValueWithout);

            TextBlock paramResValueWith = new TextBlock();
            paramResValueWith.Text = TimeSpanUtil.getTimespanFormatted(timeSpanWithSteuer, false);
            paramResValueWith.Height = 18;
            paramResValueWith.Width = 47;
            paramResValueWith.Margin = new Thickness(width, 2, 3, 0);
            paramResValueWith.VerticalAlignment = VerticalAlignment.Center;
            paramResValueWith.HorizontalAlignment = HorizontalAlignment.Right;
            paramResValueWith.TextAlignment = TextAlignment.Right;
            paramResValueWith.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackMonEinn.Children.Add(paramResValueWith);

            stackZsuschlag.Children.Add(stackMonEinn);

            // Vormonat
            StackPanel stackVormonMonat = new StackPanel();
            stackVormonMonat.Orientation = Orientation.Horizontal;
            stackVormonMonat.Height = 22;

            TextBlock lblVormonatValue = new TextBlock();
            lblVormonatValue.Width = 150;
            lblVormonatValue.Text = SuiteI18N.Res("DialogMonatAbschsVormonat");
            lblVormonatValue.Margin = new Thickness(0, 0, 0, 0);
            lblVormonatValue.VerticalAlignment = VerticalAlignment.Center;
            stackVormonMonat.Children.Add(lblVormonatValue);

            // The Vormonat values come straight from ZuschlagWerte: VorMonatTax in column one and
            // VorMonatTaxFree in column two.
            TextBlock paramValue = new TextBlock();
            paramValue.Text = TimeSpanUtil.getTimespanFormatted(zuschlagWerte.VorMonatTax, false);
            paramValue.Height = 18;
            paramValue.Width = 47;
            paramValue.Margin = new Thickness(0, 2, 3, 0);
            paramValue.VerticalAlignment = VerticalAlignment.Center;
            paramValue.HorizontalAlignment = HorizontalAlignment.Right;
            paramValue.TextAlignment = TextAlignment.Right;

            stackVormonMonat.Children.Add(paramValue);

            TextBlock paramValueFree = new TextBlock();
            paramValueFree.Text = TimeSpanUtil.getTimespanFormatted(zuschlagWerte.VorMonatTaxFree, false);
            paramValueFree.Height = 18;
            paramValueFree.Width = 47;
            paramValueFree.Margin = new Thickness(width, 2, 3, 0);
            paramValueFree.VerticalAlignment = VerticalAlignment.Center;
            paramValueFree.HorizontalAlignment = HorizontalAlignment.Right;
            paramValueFree.TextAlignment = TextAlignment.Right;

            stackVormonMonat.Children.Add(paramValueFree);

            stackZsuschlag.Children.Add(stackVormonMonat);

            // Total/Gesamt
            StackPanel stackTotal = new StackPanel();
            stackTotal.Orientation = Orientation.Horizontal;
            stackTotal.Height = 26;

            TextBlock lblTotalValue = new TextBlock();
            lblTotalValue.Width = 150;
            lblTotalValue.Text = SuiteI18N.Res("TxtTotalAccount");
            lblTotalValue.Margin = new Thickness(0, 0, 0, 0);
            lblTotalValue.VerticalAlignment = VerticalAlignment.Center;
            lblTotalValue.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackTotal.Children.Add(lblTotalValue);

            // Total is month balance plus Vormonat for each column. Continuing the example, 6.5 h
            // plus a VorMonatTax of 1 h shows 7.5 h.
            TextBlock lblValue = new TextBlock();
            lblValue.Text = TimeSpanUtil.getTimespanFormatted(timeSpan + zuschlagWerte.VorMonatTax, false);
            lblValue.Height = 18;
            lblValue.Width = 47;
            lblValue.Margin = new Thickness(0, 2, 3, 0);
            lblValue.VerticalAlignment = VerticalAlignment.Center;
            lblValue.HorizontalAlignment = HorizontalAlignment.Right;
            lblValue.TextAlignment = TextAlignment.Right;
            lblValue.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackTotal.Children.Add(lblValue);

            TextBlock lblValueWithTax = new TextBlock();
            lblValueWithTax.Text = TimeSpanUtil.getTimespanFormatted(timeSpanWithSteuer + zuschlagWerte.VorMonatTaxFree, false);
            lblValueWithTax.Height = 18;
            lblValueWithTax.Width = 47;
            lblValueWithTax.Margin = new Thickness(width, 2, 3, 0);
            lblValueWithTax.VerticalAlignment = VerticalAlignment.Center;
            lblValueWithTax.HorizontalAlignment = HorizontalAlignment.Right;
            lblValueWithTax.TextAlignment = TextAlignment.Right;
            lblValueWithTax.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            stackTotal.Children.Add(lblValueWithTax);

            stackZsuschlag.Children.Add(stackTotal);
            #endregion StackResult
        }


        /// <summary>
        /// Builds a new ZuschlagWerte for the record's ID, year and month from every TimePicker in
        /// the panel, taxed and tax-free alike. The percent and the tax-free flag are looked up in
        /// the Zuschlag settings for the first day of the month, not taken from the row that was
        /// displayed.
        /// </summary>
        ZuschlagWerte GetZuschlag()
        {
            ZuschlagWerte zw = new ZuschlagWerte(mitarbeiter.ID, mitarbeiter.month.Year, mitarbeiter.month.Month);
            // Pickers are collected by walking the logical tree, parent before children, so they
            // come back in row order.
            List<TimePicker> zuschlageStackElemnts = GetLogicalChildCollection<TimePicker>(stackZsuschlag);
            foreach (TimePicker item in zuschlageStackElemnts)
            {
                // A picker with no value removes that ZuschlagComb's month entry instead of adding
                // one.
                if (item.Value.HasValue)
                {
                    var zzProz = Facade.Instance.GetZuschlagEinstellungen().GetZuschlagValue(mitarbeiter.month.GetFirstDayOfMonth(), (ZuschlagComb)item.Tag);
                    var taxFree = Facade.Instance.GetZuschlagEinstellungen().IsTaxFree(mitarbeiter.month.GetFirstDayOfMonth(), (ZuschlagComb)item.Tag);

                    // The displayed hours are scaled by 100 / percent before they are stored; with
                    // a 25 percent setting, 2 hours becomes 2 × 4 = 8 hours.
                    var daysProzValue = item.Value.Value * (100 / zzProz);

                    zw.AddMonatValue((ZuschlagComb)item.Tag, mitarbeiter.month.GetFirstDayOfMonth(), TimeSpan.FromHours(daysProzValue), zzProz, taxFree);
                }
                else
                {
                    zw.DeteleMonatValue((ZuschlagComb)item.Tag, mitarbeiter.month.GetFirstDayOfMonth());
                }
            }
            return zw;
        }


        /// <summary>
        /// Returns all descendants of type T in the logical tree of parent, depth-first, each
        /// parent before its children. A parent that is not a DependencyObject is passed on as
        /// null.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Recurses into every DependencyObject child, whether or not it matches T, so matches
        /// nested inside other containers are found too. Children that are not DependencyObjects,
        /// such as plain strings, are skipped. Only the logical tree is walked, so controls that
        /// exist only inside a template are not returned.
        /// </summary>
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }
    }
}
