/*
 * Models the choice of first dialog as a fixed set of two instances, each tied to one
 * ErsteDialogEnum value whose integer becomes its id. Explicit casts convert between an instance
 * and that id by searching the static ersteDialoge collection, and equality compares ids only. The
 * static fields must stay in their written order, because the name strings feed the instances and
 * the instances feed the collection.
 */
using System;
using System.Collections.ObjectModel;

using EvroLor.Utils;

namespace QuavaTor.Core
{
    /// <summary>
    /// Information für das erste Dialog
    /// </summary>
    public class ErsteDialog : IEquatable<ErsteDialog>
    {
        public ErsteDialogEnum enm { get; private set; }

        public int id { get; private set; }

        public string name { get; set; }

        public string nameExt { get; set; }



        /// <summary>
        /// The constructor is private, so only the static instances below exist. The id copies the
        /// enum's integer: MASTER_TAB_UM gives 0 and ABTEILUNGEN_RESSOURCEN_TAB gives 1.
        /// </summary>
        private ErsteDialog(ErsteDialogEnum enm, string name)
        {
            this.enm = enm;
            this.id = (int)enm;
            this.name = name;
        }

        /// <summary>
        /// A null dialog converts to 0, which is also UM's id, so null and UM turn into the same
        /// integer.
        /// </summary>
        public static explicit operator int(ErsteDialog dialog)
        {
            int val = 0;

            if (dialog != null)
                val = dialog.id;

            return val;
        }

        /// <summary>
        /// The first entry in ersteDialoge with a matching id is returned, and an unknown value
        /// gives null. For example, (ErsteDialog)1 gives AbteilungRessources and (ErsteDialog)7
        /// gives null. The collection is public and mutable, so the result depends on what it holds
        /// at that moment.
        /// </summary>
        public static explicit operator ErsteDialog(int val)
        {
            ErsteDialog ersteDialog = null;

            foreach (ErsteDialog diag in ersteDialoge)
            {
                if (diag.id == val)
                {
                    ersteDialog = diag;
                    break;
                }
            }

            return ersteDialog;
        }


        /// <summary>
        /// Two instances with the same id are equal even if their names differ.
        /// </summary>
        public bool Equals(ErsteDialog other)
        {
            return other != null && this.id == other.id;
        }


        /// <summary>
        /// Static initializers run in the order they are written. These strings must come before UM
        /// and AbteilungRessources, and those before ersteDialoge; otherwise a name or a list item
        /// would be null.
        /// </summary>
        static string ERSTE_DIALOG_0 = "Urlaubsmanager";
        static string ERSTE_DIALOG_1 = "Abteilungen & Ressourcen";

        public static readonly ErsteDialog UM = new ErsteDialog(ErsteDialogEnum.MASTER_TAB_UM, ERSTE_DIALOG_0);
        public static readonly ErsteDialog AbteilungRessources = new ErsteDialog(ErsteDialogEnum.ABTEILUNGEN_RESSOURCEN_TAB, ERSTE_DIALOG_1);

        public static ObservableCollection<ErsteDialog> ersteDialoge = new ObservableCollection<ErsteDialog>()
        {
            UM,
            AbteilungRessources
	    };


    }
}
