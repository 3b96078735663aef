/*
 * Holds the current first-dialog selection together with a list of the available dialogs, which
 * the constructor fills with the two static ErsteDialog instances. GetErsteDialog looks up an
 * entry in that list by id. The selection setter ignores null and keeps the current object when
 * the new value has the same id. Neither setter raises a change notification itself, even though
 * the class derives from ObservableObject.
 */
using System.Collections.ObjectModel;

using EvroLor.Utils;

namespace QuavaTor.Core
{
    public class ErsteDialoge : ObservableObject
    {
        #region property
        private ErsteDialog selectedErsteDialog;
        public ErsteDialog SelectedErsteDialog
        {
            get
            {
                return this.selectedErsteDialog;
            }

            set
            {
                // A null value is ignored, so once a selection is set it can never be cleared
                // through this property.
                if (value == null)
                    return;

                if (this.selectedErsteDialog == null)
                {
                    this.selectedErsteDialog = value;
                }
                else
                {
                    // If the id is the same, the existing object stays. A different instance with
                    // an equal id would not replace it.
                    if (this.selectedErsteDialog.id != value.id)
                    {
                        this.selectedErsteDialog = value;
                    }
                }
            }
        }

        /// <summary>
        /// Each instance has its own list, separate from ErsteDialog.ersteDialoge, although both
        /// hold the same static objects.
        /// </summary>
        private ObservableCollection<ErsteDialog> ersteDialogList = new ObservableCollection<ErsteDialog>();
        public ObservableCollection<ErsteDialog> ErsteDialogList
        {
            get
            {
                return this.ersteDialogList;
            }

            set
            {
                // Replacing the list also changes what GetErsteDialog searches from then on.
                this.ersteDialogList = value;
            }
        }
        #endregion property

        /// <summary>
        /// Baut die Menuleiste
        /// </summary>
        public ErsteDialoge()
        {
            this.ErsteDialogList.Add(ErsteDialog.UM);
            this.ErsteDialogList.Add(ErsteDialog.AbteilungRessources);
        }

        /// <summary>
        /// Returns the first entry whose id matches, or null. With the default list, id 1 gives
        /// AbteilungRessources and id 5 gives null.
        /// </summary>
        public ErsteDialog GetErsteDialog(int id)
        {
            ErsteDialog ersteDialog = null;

            foreach (ErsteDialog diag in ErsteDialogList)
            {
                if (diag.id == id)
                {
                    ersteDialog = diag;
                    break;
                }
            }
            
            return ersteDialog;
        }
    }
}
