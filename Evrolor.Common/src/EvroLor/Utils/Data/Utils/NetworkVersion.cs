using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using EvroLor.Utils.Data.BL;

namespace EvroLor.Utils.Data.Utils
{
    /// <summary>
    /// Programs that are updated from a setup on the network (global parameters
    /// &lt;prefix&gt;_NETWORK_UPDATE_PATH, _PARAMETER and _VERSION).
    /// </summary>
    public enum EnumProgramme
    {
        QuavaTor,
        Zeiterfassung
    }

    public enum EnumUpdateVersionErg
    {
        // no newer released version, or the user declined
        NoUpdate,
        // the network setup was started; the program closes
        Start,
        // the network setup cannot be reached; the update is looked for on the web instead
        WebUpdate
    }

    /// <summary>
    /// The update of a program from the setup an administrator released on the network.
    /// </summary>
    public static class NetworkVersion
    {
        /// <summary>
        /// The version of the setup file at path; an empty Version (0.0) with the reason in msg
        /// when the file cannot be read.
        /// </summary>
        public static Version GetVersion(string path, out string msg)
        {
            msg = string.Empty;
            try
            {
                if (!File.Exists(path))
                {
                    msg = "File not found: " + path;
                    return new Version();
                }
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                Version version;
                if (Version.TryParse(info.ProductVersion ?? info.FileVersion ?? string.Empty, out version))
                {
                    return version;
                }
                msg = "No version in " + path;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return new Version();
        }

        /// <summary>
        /// When the released network version is later than the running one, asks the question and
        /// on Yes starts the setup with its parameters (Start). Without a reachable setup the web
        /// update is due (WebUpdate); otherwise nothing happens (NoUpdate).
        /// </summary>
        public static EnumUpdateVersionErg UpdateVersion(EnumProgramme programm, Version current, string question)
        {
            string prefix = programm == EnumProgramme.QuavaTor ? "SUITE" : "ZE";
            string path = GlobalParameterManager.GetItem(prefix + "_NETWORK_UPDATE_PATH", false)?.value;
            string parameter = GlobalParameterManager.GetItem(prefix + "_NETWORK_UPDATE_PARAMETER", false)?.value;
            string released = GlobalParameterManager.GetItem(prefix + "_NETWORK_UPDATE_VERSION", false)?.value;

            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return EnumUpdateVersionErg.WebUpdate;
            }

            Version releasedVersion;
            if (!Version.TryParse(released ?? string.Empty, out releasedVersion) || releasedVersion <= current)
            {
                return EnumUpdateVersionErg.NoUpdate;
            }

            if (MessageBox.Show(question, "Evrolor Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return EnumUpdateVersionErg.NoUpdate;
            }

            Process.Start(new ProcessStartInfo(path, parameter ?? string.Empty) { UseShellExecute = true });
            return EnumUpdateVersionErg.Start;
        }
    }
}
