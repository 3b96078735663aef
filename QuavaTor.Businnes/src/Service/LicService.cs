/*
 * Returns true exactly when File.Exists finds a file at the given path; the file's contents are
 * never opened or read.
 */
using System.IO;
using System.Xml.Serialization;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.Businnes.Service {
    public class LicService
    {
        public static bool IsNettoZeitLizenzAktiviert(string pfad)
        {
            bool licAktiv = false;

            if (File.Exists(pfad))
                licAktiv = true;

            return licAktiv;
        }

	}
}
