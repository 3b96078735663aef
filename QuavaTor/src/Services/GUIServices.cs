/*
 * Static helpers that search WPF logical and visual trees and TreeView item containers, plus
 * error-box and label helpers. Tree lookups find a node's container through
 * ItemContainerGenerator, level by level. They then scan that container's visual subtree for an
 * element of type T whose Uid is the unit's user or unit id and whose Tag equals a given string.
 * The generic walkers collect or yield matches of a type in depth-first order. Container lookups
 * only see items whose containers have been generated, so ungenerated branches lead to null.
 */
using EvroLor.Common;
using EvroLor.Utils;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace QuavaTor.Services {
    public static class GUIServices {

        /// <summary>
        /// The parent is cast with as, and the recursive overload fills one shared list that is
        /// returned.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject {
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject {
            foreach (object child in LogicalTreeHelper.GetChildren(parent)) {
                if (child is DependencyObject) {
                    DependencyObject depChild = child as DependencyObject;
                    // A matching child is added and still descended into, so nested matches are
                    // collected too, each parent before its children.
                    if (child is T) {
                        logicalCollection.Add(child as T);
                    } GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Precondition: the tree has at least one item, and its first item is an OrgUnitVM. If
        /// unitVM equals that root, the root container's visual tree is searched directly.
        /// Otherwise FindVisualNode searches below the root. Employee nodes (NodeType.Mitarbeiter)
        /// are matched by UserID, and all others by UnitID cast to ulong.
        /// </summary>
        public static T findChildInTreeView<T>(TreeView tree, OrgUnitVM unitVM, string varTag = null) where T : DependencyObject {
            T childItem;
            TreeViewItem item = (TreeViewItem)tree.ItemContainerGenerator.ContainerFromItem(tree.Items[0]);
            if (((OrgUnitVM)tree.Items[0]).Equals(unitVM)) {
                if (unitVM.TypeNode == NodeType.Mitarbeiter) {
                    childItem = FindChild<T>(item, unitVM.UserID, varTag);
                } else {
                    childItem = FindChild<T>(item, (ulong)unitVM.UnitID, varTag);
                }
            } else {
                childItem = FindVisualNode<T>(item, unitVM, varTag);
            }
            return childItem;
        }
        /// <summary>
        /// First asks obj's generator for unit's container among its direct children. If there is
        /// none, it recurses into each generated child container that has items and returns the
        /// first non-null result. It returns default(T), which is null, when nothing is found.
        /// </summary>
        public static T FindVisualNode<T>(TreeViewItem obj, OrgUnitVM unit, string varTag) where T : DependencyObject {
            T childItem = default(T);
            if (obj == null)
                return childItem;
            TreeViewItem item;
            item = (TreeViewItem)obj.ItemContainerGenerator.ContainerFromItem(unit);
            if (item == null) {
                int count = obj.Items.Count;
                for (int i = 0; i < count; i++) {
                    TreeViewItem tvItem = (TreeViewItem)obj.ItemContainerGenerator.ContainerFromIndex(i);
                    // Children without a generated container are skipped, so their subtrees are
                    // never searched.
                    if (tvItem != null && tvItem.Items.Count > 0) {
                        childItem = FindVisualNode<T>(tvItem, unit, varTag);
                        if (childItem != null) {
                            return childItem;
                        }
                    }
                }
            } else {
                if (unit.TypeNode == NodeType.Mitarbeiter) {
                    childItem = FindChild<T>(item, unit.UserID, varTag);
                } else {
                    childItem = FindChild<T>(item, (ulong)unit.UnitID, varTag);
                }
            }
            return childItem;
        }
        /// <summary>
        /// Depth-first visual search that returns the first T whose Uid is chilUid as decimal text
        /// and whose Tag is varTag. Children that are not T are descended into. A T that does not
        /// match is passed over without searching below it.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, ulong chilUid, string varTag) where T : DependencyObject {
            if (parent == null) return null;
            T childItem = default(T);
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T celObj = child as T;
                if (!(celObj != null)) {
                    childItem = FindChild<T>(child, chilUid, varTag);
                    if (childItem != null) {
                        break;
                    }
                } else {
                    if (!string.IsNullOrEmpty(chilUid.ToString())) {
                        FrameworkElement fe = child as FrameworkElement;
                        if (fe != null) {
                            // Example: chilUid 42 matches an element with Uid "42" whose Tag is
                            // the same string as varTag; a null varTag matches only elements whose
                            // Tag is null.
                            if (fe.Uid == chilUid.ToString() && (string)fe.Tag == varTag) {
                                childItem = (T)child;
                                break;
                            }
                        }
                    } else {
                        childItem = (T)child;
                        break;
                    }
                }
            }
            return childItem;
        }
        
        /// <summary>
        /// Lazily yields every visual descendant of type T in depth-first pre-order. A match is
        /// yielded before its own descendants, which are also searched. A null depObj yields
        /// nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject {
            if (depObj != null) {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++) {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T) {
                        yield return (T)child;
                    } foreach (T childOfChild in FindVisualChildren<T>(child)) {
                        yield return childOfChild;
                    }
                }
            }
        }
        /// <summary>
        /// Returns obj itself when it is a T. Otherwise it checks all direct children before
        /// recursing into each child's subtree in turn. A deep match under an earlier child
        /// therefore wins over a shallower one under a later child.
        /// </summary>
        public static T FindDescendant<T>(DependencyObject obj) where T : DependencyObject {
            // Check if this object is the specified type
            if (obj is T)
                return obj as T;

            // Check for children
            int childrenCount = VisualTreeHelper.GetChildrenCount(obj);
            if (childrenCount < 1)
                return null;

            // First check all the children
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                    return child as T;
            }

            // Then check the childrens children
            for (int i = 0; i < childrenCount; i++) {
                DependencyObject child = FindDescendant<T>(VisualTreeHelper.GetChild(obj, i)) as DependencyObject;
                if (child != null && child is T)
                    return child as T;
            }
            return null;
        }
        /// <summary>
        /// Returns orgUnit's container if it is a direct item of treeView. Otherwise it recurses
        /// into each generated child container. It returns null when no generated container holds
        /// it and does not change the selection.
        /// </summary>
        public static TreeViewItem SelectNodeInTreeView(ItemsControl treeView, object orgUnit) {
            TreeViewItem item = treeView.ItemContainerGenerator.ContainerFromItem(orgUnit) as TreeViewItem;
            if (item != null) {
                return item;
            } foreach (object o in treeView.Items)  {
                TreeViewItem childControl = treeView.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem;
                if (childControl != null) {
                    item = SelectNodeInTreeView(childControl, orgUnit);
                }  if (item != null) {
                    return item;
                }
            } return null;
        }
        /// <summary>
        /// The message box shows the exception message and, when present, the first inner
        /// exception's message after a blank line. Deeper inner exceptions are not shown, and the
        /// box is titled with the localized TxtError resource.
        /// </summary>
        public static void Fehlermeldung(Exception ex) {
            StringBuilder fehlermeldung = new StringBuilder();
            fehlermeldung.Append(ex.Message);
            if (ex.InnerException != null) {
                fehlermeldung.Append("\n\n" + ex.InnerException.Message);
            }
            MessageBox.Show(fehlermeldung.ToString(), SuiteI18N.Res("TxtError"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Maps the keys Absent and Present to their localized texts from SuiteI18N.
        /// </summary>
        public static StringHashMap FillEntryTypAbsName() {
            StringHashMap entyTypAbsName = new StringHashMap();
            entyTypAbsName.Add("Absent", SuiteI18N.Res("TxtAbsent"));
            entyTypAbsName.Add("Present", SuiteI18N.Res("TxtPresent"));
            return entyTypAbsName;
        }
    }
}
