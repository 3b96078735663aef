/*
 * Dialog for editing and testing the Exchange public-folder login settings, which are kept as
 * global parameters through the business facade. On load it fills the version list from the
 * ExchangeVersion enum, then reads the stored values; the password is stored encrypted and shown
 * decrypted. Saving writes every field back, then restarts the main window's public-folder worker:
 * a helper worker first asks the running one to stop and waits for it. The Test button builds an
 * EWS service from the unsaved inputs and probes it with one call. The calendar-test worker shares
 * the inaccessible-folder list and the in-test flag with the Test button and the recursive folder
 * walk.
 */
using Evrolor.Common;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Evrolor.Suite.Core.Services;
using Evrolor.Common.Core;

namespace QuavaTor
{
  /// <summary>
  /// Interaction logic for WndExchangeAnmeldedaten.xaml
  /// </summary>
  public partial class WndExchangeAnmeldedaten : Window
  {
    /// <summary>
    /// Set in Window_Loaded and read by the language-mode property and the public-folder restart
    /// handlers, so none of them may run before the window has loaded.
    /// </summary>
    MainWindow mainWindow;
    BackgroundWorker bwCalendarsTest = new BackgroundWorker();
    /// <summary>
    /// Folders whose subfolders could not be listed, collected by GetInaccessibleSubFolders and
    /// reported by bwCalendarsTest_RunWorkerCompleted.
    /// </summary>
    List<Folder> inaccFolders = new List<Folder>();
    /// <summary>
    /// While true, the Test button cancels the calendar-test worker instead of starting a new login
    /// test.
    /// </summary>
    bool inExchangeTest = false;

    /// <summary>
    /// Not stored here: the getter reads the main window's mode, and the setter pushes the value
    /// onto every ButtonLanguageEdit among this window's logical children.
    /// </summary>
    public Visibility IsLanguageEditMode
    {
      get
      {
        return this.mainWindow.IsLanguageEditMode;

      }
      set
      {
        foreach (var c in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
        {
          c.Visibility = value;
        }
      }
    }

    public WndExchangeAnmeldedaten()
    {
      InitializeComponent();
      
      bwCalendarsTest.DoWork += new DoWorkEventHandler(bwCalendarsTest_DoWork);
      bwCalendarsTest.ProgressChanged += new ProgressChangedEventHandler(bwCalendarsTest_ReportProgress);
      bwCalendarsTest.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwCalendarsTest_RunWorkerCompleted);
    }

    private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
    {
      // The dialog opens only when this setting is 0; otherwise the user gets an information
      // message instead. The button's Tag supplies the text key to edit.
      if (UserSettings.onloneEditLanguagWnd == 0)
      {
        BearbeitenSprache BdSprache = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
        BdSprache.ShowDialog();
      }
      else
        System.Windows.MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);

    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Must come first, because the IsLanguageEditMode getter and the restart handlers
      // dereference mainWindow.
      this.mainWindow = Application.Current.MainWindow as MainWindow;
      this.IsLanguageEditMode = this.mainWindow.IsLanguageEditMode;
      this.pbTesting.Visibility = Visibility.Collapsed;
      // Items must exist before LoadData, which selects the stored version by setting the combo
      // box text.
      this.cboServerVersionAddItems();
      this.LoadData();
    }

    private void cboServerVersionAddItems()
    {
      this.cboServerVersion.Items.Clear();
      foreach (ExchangeVersion _item in Enum.GetValues(typeof(ExchangeVersion)))
      {
        this.cboServerVersion.Items.Add(_item.ToString());
      }
    }

    private void LoadData()
    {
      EvroLor.Utils.Cryptor crypter = new Cryptor();
      string pw;

      this.txtServer.Text = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServer), true);

      this.chkExtServer.IsChecked = false;
      if (QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServerExtern), true) == "1")
      {
        this.chkExtServer.IsChecked = true;
      }

      string version = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServerVersion), true);
      foreach (ExchangeVersion _item in Enum.GetValues(typeof(ExchangeVersion)))
      {
        // The stored version is shown only if it exactly matches an enum name (case-sensitive);
        // otherwise the combo box keeps no selection.
        if (string.Compare(_item.ToString(), version) == 0)
        {
          this.cboServerVersion.Text = version;
          break;
        }
      }

      this.txtUserName.Text = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderUser), true);
      pw = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderPassword), true);
      string pwc = crypter.Decrypt(pw);
      // If decrypting leaves the stored value unchanged, it is treated as a plain password and is
      // written back encrypted, so later loads find it encrypted.
      if (pw == pwc)
      {
        QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderPassword), crypter.Encrypt(pw));
      }

      this.txtPassword.Password = pwc;
      this.txtDomain.Text = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderDomain), true);
      this.txtPrymaryDC.Text = QuavaTor.Businnes.Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderPrimaryDomainController), true);
    }

    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
      EvroLor.Utils.Cryptor crypter = new Cryptor();

      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServer), this.txtServer.Text);
      string serverExtern = "0";
      if (this.chkExtServer.IsChecked == true)
      {
        serverExtern = "1";
      }
      string version = this.cboServerVersion.Text;
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServerExtern), serverExtern);
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderServerVersion), version);
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderUser), this.txtUserName.Text);
      // The password is encrypted before storing, matching the decryption in LoadData.
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderPassword), crypter.Encrypt(this.txtPassword.Password));
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderDomain), this.txtDomain.Text);
      QuavaTor.Businnes.Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.PublicFolderPrimaryDomainController), this.txtPrymaryDC.Text);

      // Started only after every setting is stored, so the restarted public-folder load runs after
      // the new values are saved. The window closes right away, while the worker keeps running on
      // its own.
      bgWaitForNextPublicFolders = new BackgroundWorker();
      bgWaitForNextPublicFolders.DoWork += new DoWorkEventHandler(bgWaitForNextPublicFolders_DoWork);
      bgWaitForNextPublicFolders.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWaitForNextPublicFolders_RunWorkerCompleted);
      bgWaitForNextPublicFolders.RunWorkerAsync();

      this.Close();
    }

    BackgroundWorker bgWaitForNextPublicFolders { get; set; }

    public void bgWaitForNextPublicFolders_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
    {
      // Runs on the UI thread once the old worker is gone: clears the cancel flag, builds a fresh
      // main-window worker with progress reporting, starts it and raises a status change with 0.
      this.mainWindow.isBgGetPublicFoldersCancel = false;
      this.mainWindow.bgGetPublicFolders = new BackgroundWorker();
      this.mainWindow.bgGetPublicFolders.DoWork += this.mainWindow.bgGetPublicFolders_DoWork;
      this.mainWindow.bgGetPublicFolders.WorkerReportsProgress = true;
      this.mainWindow.bgGetPublicFolders.ProgressChanged += this.mainWindow.bgGetPublicFolders_ProgressChanged;
      this.mainWindow.bgGetPublicFolders.RunWorkerCompleted += this.mainWindow.bgGetPublicFolders_RunWorkerCompleted;
      this.mainWindow.bgGetPublicFolders.RunWorkerAsync();
      this.mainWindow.RaiseEventPublicFoldersStatusChanged(0);

      this.bgWaitForNextPublicFolders = null;
    }

    public void bgWaitForNextPublicFolders_DoWork(Object sender, DoWorkEventArgs e)
    {
      // Signals the running public-folder worker to stop, then polls every 50 ms until the main
      // window's worker reference becomes null; if it never does, this loop never ends.
      this.mainWindow.isBgGetPublicFoldersCancel = true;
      while (this.mainWindow.bgGetPublicFolders != null)
      {
        System.Threading.Thread.Sleep(50);
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void btnTest_Click(object sender, RoutedEventArgs e)
    {
      if (this.inExchangeTest == false)
      {
        using (WaitCursor wc = new WaitCursor())
        {
          // Uses the values currently typed in, not the saved ones, so settings can be checked
          // before saving.
          ExchangeService service = VariousServices.InitEWSService(txtServer.Text, cboServerVersion.Text, txtDomain.Text, txtUserName.Text, txtPassword.Password);
          // A null service and a failing probe call both show the same login-failure message.
          if (service == null)
          {
            System.Windows.MessageBox.Show(SuiteI18N.Res("ExchangeConfigLoginFail"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
            return;            
          }

          this.inaccFolders = new List<Folder>();
          try
          {
            // Any request would do; inbox rules serve as a cheap call that needs a valid login,
            // and any exception counts as a failed login.
            service.GetInboxRules();
          }
          catch
          {
            System.Windows.MessageBox.Show(SuiteI18N.Res("ExchangeConfigLoginFail"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
          }
          System.Windows.MessageBox.Show(SuiteI18N.Res("MsgConnectionSuccess"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
      else
      {
        // In test mode the same button cancels the calendar test and restores its caption.
        bwCalendarsTest.CancelAsync();
        btnTest.Content = SuiteI18N.Res("BtnTest");
      }
    }

    /// <summary>
    /// Depth-first walk of the folder tree under pfd. When listing a folder's children throws, that
    /// folder is added to inaccFolders; each recursive call catches its own failure, so only the
    /// failing folder is recorded and its siblings are still walked.
    /// </summary>
    private void GetInaccessibleSubFolders(ExchangeService svc, Folder pfd)
    {
      try
      {
        // int.MaxValue as the page size asks for all child folders in a single request.
        FolderView fview = new FolderView(int.MaxValue);
        FindFoldersResults fres = svc.FindFolders(pfd.Id, fview);
        foreach (Folder fdSld in fres)
        {
          // Checked before each child, so a cancel ends the walk at the current level without
          // recording anything.
          if (this.bwCalendarsTest.CancellationPending)
          {
            return;
          }
          this.GetInaccessibleSubFolders(svc, fdSld);
        }
      }
      catch (Exception)
      {

        this.inaccFolders.Add(pfd);
      }
    }

    #region bwCalendarsTest
    void bwCalendarsTest_DoWork(object sender, DoWorkEventArgs e)
    {
      // Marks the test as running and clears results from an earlier run; the service comes in as
      // the worker argument.
      this.inExchangeTest = true;
      ExchangeService service = (ExchangeService)e.Argument;
      this.inaccFolders.Clear();
    }
    void bwCalendarsTest_ReportProgress(object sender, ProgressChangedEventArgs e)
    {
      this.pbTesting.Value = e.ProgressPercentage;
    }
    void bwCalendarsTest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      string inaccessibleFolders = string.Empty;
      // On cancel, only the UI is reset and no result message is shown.
      if (e.Cancelled)
      {
        this.pbTesting.Visibility = Visibility.Hidden;
        btnTest.Content = SuiteI18N.Res("BtnTest");
        this.inExchangeTest = false;
        return;
      }

      this.inExchangeTest = false;
      if (this.inaccFolders.Count > 0)
      {
        // Join puts "- " only between names, so the first name gets its prefix here. Example:
        // folders A and B give "- A", newline, "- B"; a single folder A gives just "A".
        if (this.inaccFolders.Count > 1)
        {
          inaccessibleFolders += "- ";
        }
        inaccessibleFolders += string.Join(Environment.NewLine + "- ", this.inaccFolders.Select(fd => fd.DisplayName));

        this.pbTesting.Visibility = Visibility.Hidden;
        btnTest.Content = SuiteI18N.Res("BtnTest");
        this.inExchangeTest = false;
        System.Windows.MessageBox.Show(SuiteI18N.Res("ExchangeConfigUnopenableFolders") + Environment.NewLine + inaccessibleFolders, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }
      // No inaccessible folders were found, so the test is reported as successful.
      this.pbTesting.Visibility = Visibility.Hidden;
      btnTest.Content = SuiteI18N.Res("BtnTest");
      this.inExchangeTest = false;
      System.Windows.MessageBox.Show(SuiteI18N.Res("ExchangeConfigTestSuccess"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
    }

    #endregion
  }
}
