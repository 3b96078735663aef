/*
 * Internal contract for a view that hosts a department tree control. It covers setting whether the
 * hierarchical choice and the buttons are visible, handling the tree's check, selection and
 * hierarchical-check-finished routed events, and refreshing the list.
 */
using EvroLor.Common;
using QuavaTor.MWTabs.Tools;

namespace QuavaTor.Interface
{
    interface IAbteilungenTree
    {
        void SetAbtAuswahlHierarchisch();
        /// <summary>
        /// The three arguments set the hierarchical choice's visibility, the buttons' visibility
        /// and the selection mode.
        /// </summary>
        void SetAbteilungenTreeControl(EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible,
            EnumButtonsVisible buttonsVisible, EnumAbtAuswahlHierarchisch abt);
        void abteilungenTreeControl_CheckedUnitChanged(object sender, System.Windows.RoutedEventArgs e);
        void abteilungenTreeControl_SelectedChanged(object sender, System.Windows.RoutedEventArgs e);
        void abteilungenTreeControl_HierarchicalCheckIsFinished(object sender, System.Windows.RoutedEventArgs e);
        void Cheking();
        void RefreshList();
    }
}
