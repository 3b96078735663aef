/*
 * Edits a single document property: its name, its data type and, for the List type, its allowed
 * values. The form starts either from a blank Text property or from an existing one; for an
 * existing List property it copies that property's values from the shared
 * PropertyWerte.propertyWerte list into a local list. Window_Loaded sets up the controls, and the
 * click and selection handlers change only the local list and which buttons are enabled. Only
 * bntUebernehmen_Click writes back. It creates or renames the property, then brings the shared
 * value list in line with the local one.
 */
using Evrolor.Common;
using Evrolor.Common.PersonalAkte;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using Evrolor.WPF.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndDocPropertyAdd.xaml
    /// </summary>
    public partial class WndDocPropertyAdd : Window
    {
        /// <summary>
        /// The property being edited, chosen by the constructor. The cancel handler sets it to
        /// null.
        /// </summary>
        Property property;
        /// <summary>
        /// Working copy of the list values shown in lstPropertyWerte. Adding or removing here does
        /// not touch the shared list until the edit is applied.
        /// </summary>
        List<PropertyWerte> propertyWerte = new List<PropertyWerte>();

        public WndDocPropertyAdd()
        {
            InitializeComponent();
            // A blank Text property, so a new property starts with the Text radio button checked
            // in Window_Loaded.
            property = new Property("", PropertyDataTyp.Text);
            propertyWerte = new List<PropertyWerte>();
        }

        public WndDocPropertyAdd(Property property)
        {
            InitializeComponent();

            this.property = property;

            if (property.DataTyp == PropertyDataTyp.List)
            {
                // FindAll returns a new list, so local edits stay separate from
                // PropertyWerte.propertyWerte. Properties of any other data type start with an
                // empty value list.
                propertyWerte = PropertyWerte.propertyWerte.FindAll(p => p.PropertyId == property.PropertyId);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Asks for the new value in a modal text dialog owned by this window.
                WndTextHinzufugen ww = new WndTextHinzufugen(SuiteI18N.Res("TxtNeueWertInWerteList"), "");
                ww.Owner = Window.GetWindow(this);
                ww.ShowDialog();
                if (ww.DialogResult != true) { return; }
                // Input that trims to fewer than two characters, for example "a" or " x ", is
                // ignored without a message.
                if (ww.txtText.Text.Trim().Length < 2) { return; }
                // A case-insensitive duplicate is also ignored: with "Rot" in the list, entering
                // "ROT" adds nothing.
                if (propertyWerte.Any(p => p.Name.ToUpper() == ww.txtText.Text.Trim().ToUpper())) { return; }

                // The id 0 marks the value as not yet stored; bntUebernehmen_Click later creates
                // only the values with id 0.
                PropertyWerte w = new PropertyWerte(0, property.PropertyId, ww.txtText.Text);
                propertyWerte.Add(w);

                // List<T> raises no change notifications, so the source is cleared and set again
                // to make the ListBox re-read it.
                lstPropertyWerte.ItemsSource = null;
                lstPropertyWerte.ItemsSource = propertyWerte;

                if (propertyWerte.Count > 0)
                {
                    bntUebernehmen.IsEnabled = true;
                }
                else
                {
                    bntUebernehmen.IsEnabled = false;
                }

                //Entfernen kann ich, nur wenn ich überhaupt ein Element selektiert habe
                if (lstPropertyWerte.SelectedItem == null)
                {
                    BtnRemoveWerte.IsEnabled = false;
                }
                else if (property.SystemTyp == SystemDocTyp.DocumentTyp)
                {
                    PropertyWerte wl = (PropertyWerte)lstPropertyWerte.SelectedItem;
                    BtnRemoveWerte.IsEnabled = Facade.Instance.KannIch_DokumentTyps_Loschen(wl.PropertyWerteId);
                }
                else
                {
                    BtnRemoveWerte.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Removes the selected value from the local list only; the shared list changes when the
        /// edit is applied.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstPropertyWerte.SelectedItem == null) { return; }
                PropertyWerte w = (PropertyWerte)lstPropertyWerte.SelectedItem;
                propertyWerte.Remove(w);
                lstPropertyWerte.ItemsSource = null;
                lstPropertyWerte.ItemsSource = propertyWerte;

                // Applying is only allowed while at least one list value is left.
                if (propertyWerte.Count > 0)
                {
                    bntUebernehmen.IsEnabled = true;
                }
                else
                {
                    bntUebernehmen.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #region Window_Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips all setup in the designer, where no property data is loaded.
            if (DesignerProperties.GetIsInDesignMode(this)) //Designmodus in VS
            {
                return;
            }

            try
            {
                txtName.Text = property.Name;

                // Checks the radio button that matches the stored type. For List, applying is
                // enabled only when values already exist.
                switch (property.DataTyp)
                {
                    case PropertyDataTyp.Text:
                        { rbtnText.IsChecked = true; break; }

                    case PropertyDataTyp.Numerical:
                        { rbtnNumerical.IsChecked = true; break; }

                    case PropertyDataTyp.Boolean:
                        { rbtnBoolean.IsChecked = true; break; }

                    case PropertyDataTyp.Date:
                        { rbtnDatum.IsChecked = true; break; }

                    case PropertyDataTyp.List:
                        {
                            rbtnListValue.IsChecked = true;

                            if (propertyWerte.Count > 0)
                            {
                                bntUebernehmen.IsEnabled = true;
                            }
                            else
                            {
                                bntUebernehmen.IsEnabled = false;
                            }

                            break;
                        }

                    default:
                        break;
                }
                lstPropertyWerte.ItemsSource = propertyWerte;

                // The data type can be chosen only for a property with id 0. An existing property
                // keeps its type, and applying only renames it.
                if (property.PropertyId == 0)
                {// neu
                    stackDataTyp.IsEnabled = true;
                }
                else
                {// Änderung nicht möglich bei bestehender Property
                    stackDataTyp.IsEnabled = false;
                }

                // The value list and its buttons are usable only while List is the chosen type.
                if (rbtnListValue.IsChecked == true)
                {
                    lstPropertyWerte.IsEnabled = true;
                    btnAddWerte.IsEnabled = true;

                    //Entfernen kann ich, nur wenn ich überhaupt ein Element selektiert habe
                    if (lstPropertyWerte.SelectedItem == null)
                    {
                        BtnRemoveWerte.IsEnabled = false;
                    }
                    else if (property.SystemTyp == SystemDocTyp.DocumentTyp)
                    {
                        PropertyWerte w = (PropertyWerte)lstPropertyWerte.SelectedItem;
                        BtnRemoveWerte.IsEnabled = Facade.Instance.KannIch_DokumentTyps_Loschen(w.PropertyWerteId);
                    }
                    else
                    {
                        BtnRemoveWerte.IsEnabled = true;
                    }
                }
                else
                {
                    lstPropertyWerte.IsEnabled = false;
                    btnAddWerte.IsEnabled = false;
                    BtnRemoveWerte.IsEnabled = false;
                }

                // Disables the List option while some property in AllPropertys with id 0 already
                // has the List type.
                if (Property.AllPropertys.Any(p => (p.DataTyp == PropertyDataTyp.List) && p.PropertyId == 0)) //Es ist schon eine hinzugefügte List Property da, und diese darf man nur einmal hinzufügen
                {
                    rbtnListValue.IsEnabled = false;
                }
                else
                {
                    rbtnListValue.IsEnabled = true;
                }

                // The facade decides whether the name can be edited; if not, the name box is
                // read-only.
                if (Facade.Instance.KannIch_Propertys_Andern(property.PropertyId)) //Ich darf Property modifizieren
                {
                    txtName.IsReadOnly = false;
                }
                else
                {
                    txtName.IsReadOnly = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Shared click handler of the data type radio buttons; it updates the list controls to
        /// match the checked type.
        /// </summary>
        private void rbDataTyp_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (rbtnListValue.IsChecked == true)
                {
                    lstPropertyWerte.IsEnabled = true;
                    btnAddWerte.IsEnabled = true;

                    // With List chosen, an empty value list blocks applying, so a List property
                    // cannot be saved without values.
                    if (propertyWerte.Count > 0) //Bereits schon List Werte aus Update, dann freigeben
                    {
                        bntUebernehmen.IsEnabled = true;

                        //Entfernen kann ich, nur wenn ich überhaupt ein Element selektiert habe
                        if (lstPropertyWerte.SelectedItem == null)
                        {
                            BtnRemoveWerte.IsEnabled = false;
                        }
                        else if (property.SystemTyp == SystemDocTyp.DocumentTyp)
                        {
                            PropertyWerte w = (PropertyWerte)lstPropertyWerte.SelectedItem;
                            BtnRemoveWerte.IsEnabled = Facade.Instance.KannIch_DokumentTyps_Loschen(w.PropertyWerteId);
                        }
                        else
                        {
                            BtnRemoveWerte.IsEnabled = true;
                        }
                    }
                    else
                    {
                        bntUebernehmen.IsEnabled = false;
                        BtnRemoveWerte.IsEnabled = false;
                    }


                }
                else
                {
                    // Any other type needs no values, so the list controls are turned off and
                    // applying is allowed right away.
                    lstPropertyWerte.IsEnabled = false;
                    btnAddWerte.IsEnabled = false;
                    BtnRemoveWerte.IsEnabled = false;
                    bntUebernehmen.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text is the fallback when none of the other radio buttons is checked.
                PropertyDataTyp dataTyp = PropertyDataTyp.Text;

                if (rbtnNumerical.IsChecked == true)
                {
                    dataTyp = PropertyDataTyp.Numerical;
                }
                else if (rbtnBoolean.IsChecked == true)
                {
                    dataTyp = PropertyDataTyp.Boolean;
                }
                else if (rbtnDatum.IsChecked == true)
                {
                    dataTyp = PropertyDataTyp.Date;
                }
                else if (rbtnListValue.IsChecked == true)
                {
                    dataTyp = PropertyDataTyp.List;
                }


                // With id 0 a new property is built from the trimmed name and chosen type; the new
                // instance is not kept in this window. Otherwise only the name is changed.
                if (property.PropertyId == 0) //Neu
                {
                    new Property(0, SystemDocTyp.None, txtName.Text.Trim(), dataTyp, "");
                }
                else //Update, einzige Änderungsmöglichkeit Name
                {
                    property.Rename(txtName.Text.Trim());
                }


                //Listwerte Hinzufügen
                if (dataTyp == PropertyDataTyp.List)
                {
                    //Prüfen und entfernen
                    bool bStop = false;
                    // Removes from the shared list every value of this property whose name,
                    // compared case-insensitively, is no longer in the local list. Each removal
                    // breaks out of the foreach, because changing a List<T> while enumerating it
                    // throws. The scan then restarts, and it stops after a full pass with no
                    // removal. Example: shared A, B, C with local A removes B on pass one, C on
                    // pass two, and pass three ends the loop.
                    while (!bStop)
                    {
                        bStop = true;
                        foreach (PropertyWerte werte in PropertyWerte.propertyWerte)
                        {
                            if (werte.PropertyId == property.PropertyId && !propertyWerte.Any(p => (p.Name.ToUpper() == werte.Name.ToUpper())))
                            {//Nicht mehr da -> Remove
                                PropertyWerte.propertyWerte.Remove(werte);
                                bStop = false;
                                break;
                            }
                        }
                    }

                    //Hinzufügen
                    foreach (PropertyWerte werte in propertyWerte)
                    {
                        // Values that already have an id come from the shared list and are
                        // skipped.
                        if (werte.PropertyWerteId == 0)
                        {
                            // A value is only created when no shared value of the same name
                            // exists for this property, compared case-insensitively.
                            if (!PropertyWerte.propertyWerte.Any(p => (p.PropertyId == property.PropertyId && p.Name.ToUpper() == werte.Name.ToUpper())))
                            {
                                new PropertyWerte(0, property.PropertyId, werte.Name, "");
                            }
                        }
                    }
                }

                // Exceptions in any step above are logged, DialogResult is not set, and the window
                // stays open.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult to false ends a modal dialog without applying anything;
                // local list edits are dropped with the window.
                DialogResult = false;
                property = null;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A value can be removed only while one is selected; for DocumentTyp properties the facade
        /// must also allow it.
        /// </summary>
        private void lstPropertyWerte_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Entfernen kann ich, nur wenn ich überhaupt ein Element selektiert habe
                if (lstPropertyWerte.SelectedItem == null)
                {
                    BtnRemoveWerte.IsEnabled = false;
                }
                else if (property.SystemTyp == SystemDocTyp.DocumentTyp)
                {
                    PropertyWerte w = (PropertyWerte)lstPropertyWerte.SelectedItem;
                    BtnRemoveWerte.IsEnabled = Facade.Instance.KannIch_DokumentTyps_Loschen(w.PropertyWerteId);
                }
                else
                {
                    BtnRemoveWerte.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }
}
