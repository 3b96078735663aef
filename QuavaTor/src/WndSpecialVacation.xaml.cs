/*
 * Lets the user view and edit the special leave amount and comment for one user and year.
 * Window_Loaded fills the numeric box and comment from the given statistics and then clears the
 * change flag. The two change handlers set that flag, and btnOK_Click does nothing unless it is
 * set. With NoSave, OK copies the values into public fields for the caller. Otherwise, for the
 * Sonderurlaub action, OK stores them through Facade and recalculates carried leave for the
 * following year. The public isSaved field reports whether values were stored or handed over.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using System;
using System.Windows;
using System.Windows.Controls;
using Services = Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndSpecialVacation.xaml
    /// </summary>
    public partial class WndSpecialVacation : Window
    {
        #region Fields

        private QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum actionEnum;
        private ulong userId;
        private int year;
        private VacationYearStatistics vacationYearStatistics;
        /// <summary>
        /// Set by the change handlers and cleared at the end of Window_Loaded, so values filled in
        /// while loading do not count as user edits.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// SonderUrlaubText and SonderUrlaub are filled only on the NoSave path of btnOK_Click.
        /// </summary>
        public string SonderUrlaubText = string.Empty;

        public bool isSaved;
        /// <summary>
        /// Must be set before OK is clicked; when true, btnOK_Click writes nothing through Facade.
        /// </summary>
        public bool NoSave;

        public decimal SonderUrlaub;

        #endregion Fields

        #region Constructors

        public WndSpecialVacation(QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum actionEnum, ulong userId, int year, VacationYearStatistics vacationYearStatistics)
        {
            InitializeComponent();
            this.actionEnum = actionEnum;
            this.userId = userId;
            this.year = year;
            this.vacationYearStatistics = vacationYearStatistics;
        }

        /// <summary>
        /// Maps 0 to Null, 1 to EmailStart, 2 to UserEdit and 3 to Sonderurlaub; any other number
        /// leaves actionEnum at the enum's default value.
        /// </summary>
        public WndSpecialVacation(int action, ulong userId, int year, VacationYearStatistics vacationYearStatistics)
        {
            InitializeComponent();
            switch (action)
            {
                case 0:
                    actionEnum = QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.Null;
                    break;

                case 1:
                    actionEnum = QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.EmailStart;
                    break;

                case 2:
                    actionEnum = QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.UserEdit;
                    break;

                case 3:
                    actionEnum = QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.Sonderurlaub;
                    break;
            }
            this.userId = userId;
            this.year = year;
            this.vacationYearStatistics = vacationYearStatistics;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If nothing was changed, both this branch and the check below return without
                // closing, so the dialog stays open.
                if (NoSave)
                {
                    if (isChanged)
                    {
                        // Value is nullable; if the box is empty, the exception is caught below
                        // and logged, and the window stays open.
                        SonderUrlaub = (decimal)numChargeValue.Value.Value;
                        SonderUrlaubText = txtComment.Text;
                        isSaved = true;

                        Close();
                    }
                    return;
                }

                if (!isChanged)
                    return;

                // For any other action, a changed dialog closes without storing anything.
                if (actionEnum == QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.Sonderurlaub)
                {
                    if (Facade.Instance.SetAnnualSpecialLeave(userId, year, (decimal)numChargeValue.Value.Value, txtComment.Text))
                    {
                        // Special leave for year Y feeds the carried leave of year Y+1, so that
                        // user's next year is recalculated.
                        Facade.Instance.UpdateCarriedLeaveForUser(userId, year + 1);
                        isSaved = true;
                    }
                    else
                    {
                        // A failed first save is handled by creating the statistics row for
                        // exactly this year (range year..year) and then trying once more.
                        try
                        {
                            //Statistik wurde noch nicht für das Jahr erstellt
                            Facade.Instance.EnsureVacationYearsForUser(userId, year, year);
                        }
                        catch(Exception exc)
                        {
                            AppLogManager.Error(exc, EvroLor.Utils.LogAppModul.OTHER);
                            MessageBox.Show(exc.Message, Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        // The retry runs even if creating the year failed above; if it fails
                        // again, isSaved stays false but the window still closes.
                        if (Facade.Instance.SetAnnualSpecialLeave(userId, year, (decimal)numChargeValue.Value.Value, txtComment.Text))
                        {
                            Facade.Instance.UpdateCarriedLeaveForUser(userId, year + 1);
                            isSaved = true;
                        }
                    }
                }
                Close();
            }
            catch (Exception exc)
            {
                // Errors are only logged here, with no message, and the dialog remains open.
                AppLogManager.Error(exc, EvroLor.Utils.LogAppModul.OTHER);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (actionEnum == QuavaTor.DataFlexGrid.MitarbeiterInformationenen.ActionEnum.Sonderurlaub)
                {
                    Title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogMitarbeiterInformationenLblSpecialLeave");
                    txtLabel.Text = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogMitarbeiterInformationenLblSpecialLeave");

                    if (vacationYearStatistics != null)
                    {
                        txtComment.Text = vacationYearStatistics.SpecialLeaveComment;
                        // Setting these controls fires the change handlers, which is why isChanged
                        // is reset afterwards.
                        numChargeValue.Value = (double)vacationYearStatistics.SpecialLeave;
                    }
                    else
                    {
                        // Without statistics there is nothing to edit, so OK is disabled in every
                        // mode.
                        btnOK.IsEnabled = false;
                    }
                }

                isChanged = false;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc, EvroLor.Utils.LogAppModul.OTHER);
            }
        }

        private void numChargeValue_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                isChanged = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc, EvroLor.Utils.LogAppModul.OTHER);
            }
        }

        private void txtComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                isChanged = true;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc, EvroLor.Utils.LogAppModul.OTHER);
            }
        }

        #endregion Constructors
    }
}
