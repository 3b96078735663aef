/*
 * Code-behind for a user control that only initializes its XAML-defined content and keeps a
 * reference to the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuavaTor.Businnes;
using EvroLor.Utils.Data.BL;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabInformationen.xaml
    /// </summary>
    public partial class TabInformationen : UserControl
    {
        #region interne Attribute
        /// <summary>
        /// Taken from the application's main window at construction; it is null if that window is
        /// not a MainWindow.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        public TabInformationen()
        {
            InitializeComponent();
        }
        #endregion
    }
}
