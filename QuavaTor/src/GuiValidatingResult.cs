using System;
using System.Windows;

namespace QuavaTor
{
    /// <summary>
    /// The outcome of checking a dialog's input: valid, or the message, the field's label and
    /// the control to put the focus on.
    /// </summary>
    public class GuiValidatingResult
    {
        public bool valide;
        public string msg;
        public string targetName;
        public UIElement focusTarget;
        public Type targetType;
    }

    public static class Validator
    {
        /// <summary>
        /// Shows why the input is invalid (field label as caption) and focuses the field.
        /// </summary>
        public static void Fehlermeldung(GuiValidatingResult result)
        {
            MessageBox.Show(result.msg, result.targetName, MessageBoxButton.OK, MessageBoxImage.Warning);
            if (result.focusTarget != null)
                result.focusTarget.Focus();
        }
    }
}
