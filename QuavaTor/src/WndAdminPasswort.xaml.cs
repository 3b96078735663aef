/*
 * Changes the admin password through a routed command whose CanExecute and Executed handlers live
 * here. CanExecute enables the command only for a logged-in user who has ID 0 or the
 * admin-password right, and only when all three password boxes are filled and the new password
 * matches its repeat. Executed checks the current password against the stored one before saving
 * the new one. Exceptions in either handler are logged and not shown to the user.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using EvroLor.UserManagement;
using EvroLor.Utils.Data.BL;

using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using QuavaTor.Businnes;
using QuavaTor.Core;

namespace QuavaTor
{
    public partial class WndAdminPasswort : Window
    {
        public WndAdminPasswort()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the current-password box so typing can start at once.
            pwdPassword.Focus();
        }

        private void AdminPasswortAendern_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // A null logged-in user gives false. User ID 0 passes without the right check.
                bool hasRight = Facade.Instance.GetLoggedUser() != null && (Facade.Instance.GetLoggedUser().ID == 0 || Facade.Instance.HatRecht(UM4Right.ACT_AdminPass));
                // The null checks cover queries that arrive before all named password boxes are
                // assigned.
                bool isDataReady = (pwdPassword != null
                    && pwdPassword.Password.Length > 0
                    && pwdPasswordNeu != null
                    && pwdPasswordNeu.Password.Length > 0
                    && pwdPasswordNeuWiederholung != null
                    && pwdPasswordNeuWiederholung.Password.Length > 0
                    && pwdPasswordNeu.Password.Equals(pwdPasswordNeuWiederholung.Password));
                // If an exception occurs first, CanExecute keeps its default of false and the
                // command stays disabled.
                e.CanExecute = hasRight && isDataReady;
            }
            catch (Exception exc)
            {
                AppLogManager.Error(exc);
            }
        }

        private void AdminPasswortAendern_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The comparison is an exact, case-sensitive string match against the stored admin
                // password.
                if (pwdPassword.Password.Equals(Facade.Instance.um.am.GetAdminPassword()))
                {
                    // Repeats the match test that CanExecute already enforces, so the new password
                    // is never saved unless both entries agree.
                    if (pwdPasswordNeu.Password.Equals(pwdPasswordNeuWiederholung.Password))
                    {
                        Facade.Instance.um.am.SetAdminPassword(pwdPasswordNeu.Password);
                        MessageBox.Show(SuiteI18N.Res("DialogAdminPasswortAendernErfolgreich"), SuiteI18N.Res("DialogAdminPasswortAendernTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
                        // The dialog closes only on success; after a warning it stays open so the
                        // input can be corrected.
                        Close();
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res ("DialogAdminPasswortAendernNeuePasswoerterNichtGleich"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(SuiteI18N.Res("DialogAdminPasswortAendernAktuellespasswortFalsch"), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception exc)
            {
                // The error is only logged, and the dialog stays open without any message.
                AppLogManager.Error(exc);
            }
        }

    }
}
