using EvroLor;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls = System.Windows.Controls;

namespace QuavaTor
{
    public partial class WndGlobaleEinstellungenPP : Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            System.Windows.EventSetter eventSetter;
            switch (connectionId)
            {
                case 174:
                    eventSetter = new System.Windows.EventSetter();
                    eventSetter.Event = System.Windows.UIElement.PreviewMouseUpEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(lstvCustomUserAttributes_MouseUp);
                    ((System.Windows.Style)(target)).Setters.Add(eventSetter);
                    break;
                case 175:
                    ((System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(txtInformationen_LostFocus);
                    break;
                case 179:
                    eventSetter = new System.Windows.EventSetter();
                    eventSetter.Event = System.Windows.UIElement.PreviewMouseUpEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(ListViewItem_MouseUp);
                    ((System.Windows.Style)(target)).Setters.Add(eventSetter);
                    break;
                case 180:
                    ((System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(txtSkillName_LostFocus);
                    break;
                case 195:
                    eventSetter = new System.Windows.EventSetter();
                    eventSetter.Event = System.Windows.Controls.Control.MouseDoubleClickEvent;
                    eventSetter.Handler = new MouseButtonEventHandler(lstvDocEigenschaften_MouseDoubleClick);
                    ((System.Windows.Style)(target)).Setters.Add(eventSetter);
                    break;
                case 176:
                case 177:
                case 178:
                    break;
            }
        }
    }
}
