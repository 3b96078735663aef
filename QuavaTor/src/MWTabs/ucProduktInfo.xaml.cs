/*
 * Fills the product info labels with version and license text for each product. Versions come from
 * the running assembly, from assemblies found at the paths passed in, and from an install path
 * read from the registry; licenses come from Facade.Instance. The constructor fills nothing, so
 * the host must call UcProduktInfoEinstellungenLoaded, as TabZEInformationen.Init does.
 */
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für ucProduktInfo.xaml
    /// </summary>
    public partial class ucProduktInfo : UserControl
    {
        /// <summary>
        /// <para>Zweck: Hauptfenster referenzieren</para>
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// <para>Zweck: Konstruktor</para>
        /// </summary>
        public ucProduktInfo()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }
        
        /// <summary>
        /// <para>Zweck: UcProduktInfo ins Fenster einblenden und Produktinfos populieren</para>
        /// </summary>
        public void UcProduktInfoEinstellungenLoaded(string zeiterfassungPath, string infoBoardPath)
        {
            try
            {
                //Assembly Produkt Version
                string wawiVersion = Evrolor.Common.VersionUtil.GetVersionMajorMinorBuild(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);

                string produktVersion = wawiVersion;

                lblSuiteVersion.Text = produktVersion;
                lblSuiteLizenz.Text = Facade.Instance.GetLicensTyp(Facade.Instance.GetActiveAplication());

                // Replaces the first character of the suite version with "5", so "4.2.1" becomes
                // "5.2.1".
                lblUMVersion.Text = "5" + wawiVersion.Substring(1);
                lblUMLizenz.Text = Facade.Instance.GetLicensTyp(EvroLor.Utils.ProduktList.UM4);

                lblZEVersion.Text = "not installed";
                if (zeiterfassungPath != null)
                {
                    string pathZE4 = zeiterfassungPath;
                    if (System.IO.File.Exists(pathZE4))
                    {
                        var v = System.Reflection.Assembly.LoadFile(pathZE4).GetName().Version;
                        string zeVersion = string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
                        lblZEVersion.Text = zeVersion;
                    }
                }

                lblInfoBoardVersion.Text = "not installed";
                // Uses the same handling as the time-tracking assembly above.
                if (infoBoardPath != null)
                {
                    string pathInfoBoard = infoBoardPath;
                    if (System.IO.File.Exists(pathInfoBoard))
                    {
                        var v = System.Reflection.Assembly.LoadFile(pathInfoBoard).GetName().Version;
                        string zeVersion = string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
                        lblInfoBoardVersion.Text = zeVersion;
                    }
                }

                // These labels reuse the suite version and the license text already shown for UM4.
                lblPPVersion.Text = produktVersion;
                lblPPLizenz.Text = lblUMLizenz.Text;

                lblPMVersion.Text = "not installed";

                string wawiPath = Evrolor.Common.RegistryService.GetWawiInstallPath();
                // Three outcomes: no registry path shows "not installed", a path without the
                // executable shows an empty label, and a found executable shows its full four-part
                // version.
                if (wawiPath != null)
                {
                    string pathWWI = $"{wawiPath}\\Evrolor.WaWi.Application.exe";
                    if (System.IO.File.Exists(pathWWI))
                    {
                        var wwiVersion = System.Reflection.Assembly.LoadFile(pathWWI).GetName().Version.ToString();
                        lblWarenwirtschaftVersion.Text = wwiVersion;
                    }
                    else
                    {
                        lblWarenwirtschaftVersion.Text = "";
                    }
                }
                else
                {
                    lblWarenwirtschaftVersion.Text = "not installed";
                }
               
                
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
    }  
}
