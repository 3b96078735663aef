/*
 * An empty window that only loads its XAML layout; its Loaded handler does nothing and no settings
 * are read or written.
 */
using System.Windows;
using System.Windows.Controls;


using EvroLor.Common;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndUM4SyncConfig.xaml
    /// </summary>
    public partial class WndUM4SyncConfig : Window
    {
        public WndUM4SyncConfig()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
