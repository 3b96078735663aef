/*
 * Declares the routed commands of the time-profile tab, each as one shared static instance with a
 * display text, a command name and this class as owner type.
 */
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// The commands of the time-profile tab (search, reset the search, new, delete, edit, copy).
    /// </summary>
    public static class ZeitprofilCommands
    {
        /// <summary>
        /// The first argument is the text shown on buttons and menus, the second the command's
        /// name; every binding to SuchenZeitprofile refers to this same object.
        /// </summary>
        public static readonly RoutedUICommand SuchenZeitprofile = new RoutedUICommand("Suchen", "SuchenZeitprofile", typeof(ZeitprofilCommands));

        public static readonly RoutedUICommand SucheZuruecksetzenZeitprofile = new RoutedUICommand("Suche zurücksetzen", "SucheZuruecksetzenZeitprofile", typeof(ZeitprofilCommands));

        public static readonly RoutedUICommand HinzufuegenZeitprofil = new RoutedUICommand("Hinzufügen", "HinzufuegenZeitprofil", typeof(ZeitprofilCommands));

        public static readonly RoutedUICommand LoeschenZeitprofil = new RoutedUICommand("Löschen", "LoeschenZeitprofil", typeof(ZeitprofilCommands));

        public static readonly RoutedUICommand BearbeitenZeitprofil = new RoutedUICommand("Bearbeiten", "BearbeitenZeitprofil", typeof(ZeitprofilCommands));

        public static readonly RoutedUICommand KopierenZeitprofil = new RoutedUICommand("Kopieren", "KopierenZeitprofil", typeof(ZeitprofilCommands));
    }
}
