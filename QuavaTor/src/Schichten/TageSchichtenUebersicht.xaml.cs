/*
 * Shows a read-only table of shifts. When the window loads, it makes the list of days, builds a
 * Name column and one column per day, then fills one row per employee of the chosen departments.
 * Each row's Schichten list holds one text per day, in the same order as the day columns, so
 * column i+1 binds to Schichten[i]. The text for a day is the names of that day's shifts from
 * Facade.GetWorktime, joined by commas.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace QuavaTor.Schichten
{
    /// <summary>
    /// The shifts of the employees on a day (TageSchichten) or in the week of a day
    /// (WocheSchichten, from that day to its Sunday), for the given departments (null: all).
    /// Opened from the time scale of the shift overview and from the shifts tab.
    /// </summary>
    public partial class TageSchichtenUebersicht : Window
    {
        /// <summary>
        /// A row: the employee and, per day, the shifts he works.
        /// </summary>
        public class TagesZeile
        {
            public string Name { get; set; }
            /// <summary>
            /// Index i is the day tage[i]; the list is filled in that order, and the binding paths
            /// built at load depend on it.
            /// </summary>
            public List<string> Schichten { get; set; } = new List<string>();
        }

        private readonly DateTime tag;
        private readonly List<Abteilung> abteilungen;
        private readonly SchichtuebersichtArt art;

        public TageSchichtenUebersicht(DateTime tag, List<Abteilung> abteilungen, SchichtuebersichtArt art)
        {
            InitializeComponent();
            // Only the date part is kept, so the day loop steps through whole days and ends
            // exactly on the last day.
            this.tag = tag.Date;
            this.abteilungen = abteilungen;
            this.art = art;
            // The description of the art value serves as the resource key for the window title.
            Title = SuiteI18N.Res(EnumUtil.Description(art));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                List<DateTime> tage = new List<DateTime>();
                tage.Add(tag);
                if (art == SchichtuebersichtArt.WocheSchichten)
                {
                    // Days after tag are added up to and including the day GetLastDayOfWeek
                    // returns; if tag is that day already, the loop adds nothing and only one
                    // column appears.
                    DateTime sonntag = DateTimeUtil.GetLastDayOfWeek(tag);
                    for (DateTime d = tag.AddDays(1); d <= sonntag; d = d.AddDays(1))
                    {
                        tage.Add(d);
                    }
                }

                grdTageSchichten.Columns.Add(new DataGridTextColumn { Header = SuiteI18N.Res("Name"), Binding = new Binding("Name") });
                for (int i = 0; i < tage.Count; i++)
                {
                    // The header uses the current culture's short day name, e.g. "Mo 03.06." in
                    // German.
                    grdTageSchichten.Columns.Add(new DataGridTextColumn
                    {
                        Header = tage[i].ToString("ddd dd.MM."),
                        Binding = new Binding("Schichten[" + i + "]")
                    });
                }

                List<TagesZeile> zeilen = new List<TagesZeile>();
                foreach (Abteilung abteilung in Facade.Instance.ErmittleAlleAbteilungenUndAlleMitarbeiter())
                {
                    // With abteilungen null, every department is taken; otherwise departments are
                    // matched by ID, not by object.
                    if (abteilungen != null && !abteilungen.Any(a => a.ID == abteilung.ID))
                    {
                        continue;
                    }
                    foreach (Mitarbeiter mitarbeiter in abteilung.Mitarbeiter)
                    {
                        TagesZeile zeile = new TagesZeile { Name = mitarbeiter.FullName };
                        foreach (DateTime d in tage)
                        {
                            WorktimeInfo info = Facade.Instance.GetWorktime(d, mitarbeiter);
                            // A day with no worktime info gets an empty cell, so each row keeps
                            // one entry per day column.
                            zeile.Schichten.Add(info != null ? string.Join(", ", info.Schichten.Select(s => s.Bezeichnung)) : string.Empty);
                        }
                        zeilen.Add(zeile);
                    }
                }
                grdTageSchichten.ItemsSource = zeilen;
            }
            catch (Exception ex)
            {
                // An error is only logged; the window stays open with whatever columns were
                // already added and no rows.
                AppLogManager.Error(ex);
            }
        }
    }
}
