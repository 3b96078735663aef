using System;
using System.Windows;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// The personnel-file security groups of one employee (the security tab in user context);
    /// OK saves the employee's groups.
    /// </summary>
    public partial class UserPersonalAkteSicherheit : Window
    {
        public UserPersonalAkteSicherheit(ulong userId)
        {
            InitializeComponent();
            tabSicherheit.UserId = userId;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Facade.Instance.SaveSicherGruppeForUser();
                DialogResult = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
