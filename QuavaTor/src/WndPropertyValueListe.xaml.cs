/*
 * Dialog for editing a list of predefined property values. The constructor copies the given list
 * into PredefinedListe, and Window_Loaded binds that collection to the list box. Adding opens a
 * text-entry dialog whose onSaveText event passes the new string as sender. Removing drops items
 * with id 0 outright but only flags the others with IsForDelete. Exceptions in the constructor and
 * handlers are logged through AppLogManager, not rethrown.
 */
using EvroLor.Utils.Property;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndPropertyValueListe.xaml
    /// </summary>
    public partial class WndPropertyValueListe : Window
    {
        /// <summary>
        /// Adds and removals change this collection only, not the list passed to the constructor.
        /// </summary>
        public ObservableCollection<PropertyPredefinedValue> PredefinedListe = new ObservableCollection<PropertyPredefinedValue>();

        public WndPropertyValueListe(List<PropertyPredefinedValue> liste, string title)
        {
            InitializeComponent();
            try
            {
                // A null list throws here, so the error is logged and Title stays unset.
                foreach(PropertyPredefinedValue li in liste)
                {
                    PredefinedListe.Add(li);
                }
                 Title = title;
            }
            catch (Exception ex)
            {
               EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.App);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The collection is observable, so later adds and removes show without rebinding.
                lstDefaultListValues.ItemsSource = PredefinedListe;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.App);
            }
        }

        private void AddValue_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                var wndAdd = new WndTextHinzufugen
                {
                    Owner = Window.GetWindow(this)
                };
                // AddNewItem receives the entered text as sender, not as event data.
                wndAdd.onSaveText += AddNewItem;
                wndAdd.ShowDialog();
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.App);
            }
        }

        private void AddNewItem(object sender, RoutedEventArgs e)
        {
            try
            {
                // If sender is not a string, value becomes null and the item is still added.
                var value = sender as string;
                PropertyPredefinedValue itm = new PropertyPredefinedValue();
                itm.predefindedValue = value;
                PredefinedListe.Add(itm);
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.App);
            }
        }

        private void RemoveItem_click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstDefaultListValues.SelectedItem == null)
                    return;

                var actItem = (PropertyPredefinedValue)lstDefaultListValues.SelectedItem;
                // Items with id 0 are removed from the list. Any other item, for example id 5,
                // stays visible and is only flagged.
                if (actItem.PropertyValueId == 0)
                    PredefinedListe.Remove(actItem);
                else
                    actItem.IsForDelete = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.App);
            }
        }

        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, setting DialogResult closes it and
            // returns this value.
            this.DialogResult = true;
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is undone here, so the false result is the only sign that editing was
            // cancelled.
            this.DialogResult = false;
        }
    }
}
