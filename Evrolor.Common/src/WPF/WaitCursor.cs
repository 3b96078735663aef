using System;
using System.Windows.Input;

namespace Evrolor.Common.WPF
{
    /// <summary>
    /// Shows the wait cursor over the whole application until disposed (used as "using (new WaitCursor())").
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
