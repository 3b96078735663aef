/*
 * Handles the personal-file tab of the global settings window: editing a selected document
 * property in a modal dialog, and saving then reloading the tab. A property edit sets
 * isDocProperyChanged, which lets SavePersonalAkte save even when the security tab is unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Evrolor.Common.PersonalAkte;

namespace QuavaTor
{
    public partial class WndGlobaleEinstellungenPP
    {
        private void DocEigneschaftenEdit()
        {
            if (lstvDocEigenschaften.SelectedItem == null)
                return;
            var property = (Property)lstvDocEigenschaften.SelectedItem;
            // A property whose SystemTyp is not None can only be edited if the facade allows
            // changes for its PropertyId.
            if (property.SystemTyp != SystemDocTyp.None &&
                !Businnes.Facade.Instance.KannIch_Propertys_Andern(property.PropertyId))
                return;
            var wnd = new WndDocPropertyAdd(property) { Owner = GetWindow(this) };
            wnd.ShowDialog();
            if (wnd.DialogResult != true)
                return;
            // Setting ItemsSource to null first makes the list rebind, so edits to AllPropertys
            // appear.
            lstvDocEigenschaften.ItemsSource = null;
            lstvDocEigenschaften.ItemsSource = Property.AllPropertys;
            isDocProperyChanged = true;
        }

        private void SavePersonalAkte()
        {
            if (TabPersonalAkte.Visibility == Visibility.Collapsed) return;
            // Nothing is saved unless the security tab or a property edit reported a change.
            if (!tabPersonalAkteSicherheit.isChanged && !isDocProperyChanged) return;
            try
            {
                Businnes.Facade.Instance.SaveGlobalSicherEinstellungen();
                tabPersonalAkteSicherheit.Refresh(false);
            }
            catch (System.Exception ex)
            {
                // A failed save is reported to the user; the tab is still refreshed and the section
                // reloaded.
                MessageBox.Show(ex.Message);
                tabPersonalAkteSicherheit.Refresh(true);
            }

            // The flag is cleared before LoadPersonalAkte runs, whether or not the save succeeded.
            isPersonalAkteLoaded = false;
            LoadPersonalAkte();
            isDocProperyChanged = true;
        }
    }
}
