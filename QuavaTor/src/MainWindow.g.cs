using System;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Markup;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Utils = EvroLor.Utils;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace QuavaTor {
      public partial class MainWindow : RibbonWindow {

         private void ImporteAU() {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = ".csv|*.csv";
            open.RestoreDirectory = true;
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
               try {
                  Utils.StringHashMap result = null;
                  using (new Evrolor.Common.WPF.WaitCursor()) {
                     Utils.Data.BL.AppLogManager.Info("Import eAU started...", LogAppModul.UserAbsenceManagement);
                     result = Facade.Instance.ImporteAU(open.FileName, new System.Globalization.CultureInfo(LCID).Name);
                  }
                  if (result != null) {
                     Utils.FileUtil.DefaultLaunch(result.Value("excel"));
                  }
               } catch (Exception eX) {
                  MessageBox.Show(eX.Message, Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgFehler"), MessageBoxButton.OK, MessageBoxImage.Error);
                  Utils.Data.BL.AppLogManager.Error(eX, LogAppModul.UserAbsenceManagement);
               } finally {
                  Utils.Data.BL.AppLogManager.Info("Import eAU completed.", LogAppModul.UserAbsenceManagement);
               }
            }
         }

         void ZEMonatAbschluss_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            try {
               e.CanExecute = mayMonatAbschlissen;
            } catch (Exception exception) {
               Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.UserAbsenceManagement);
            }
         }

         void ZEMonatAbschluss_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
               ZEDialoge.wndMonatAbschluss dlg = new ZEDialoge.wndMonatAbschluss();
               dlg.Owner = Window.GetWindow(this);
               dlg.ShowDialog();
            } catch (Exception exception) {
               Utils.Data.BL.AppLogManager.Error(exception, LogAppModul.UserAbsenceManagement);
            }
         }
      }
   }
