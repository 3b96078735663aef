/*
 * Reads a licence from its XML text into a flat list of entries, one per product and module, and
 * answers licence questions from that list. Parse, Demo and Empty are the only ways to build one;
 * the private constructor starts an empty list that they fill. Each query filters the list by
 * product or module and often by IsValid, which compares the limit with the current time, so
 * answers can change while the object lives. Where several entries match, the last one added wins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace EvroLor.Utils.Licence
{
    /// <summary>
    /// A licence as its decrypted text holds it: the organisation and one entry per product (its
    /// master entry, module Kalender) and per licensed module of a product:
    /// &lt;Lizenz OrgName=".."&gt;&lt;Produkt Product="ZEITERFASSUNG" LicenseType="Vollversion" ActiveUsers="10"
    /// PasiveUsers="5" ValidityAlways="false" ValidityLimit="2030-12-31" Created="2024-01-01"&gt;
    /// &lt;Modul Modul="AWStar08" .../&gt;&lt;/Produkt&gt;&lt;/Lizenz&gt;. An entry counts while it is valid
    /// always or its limit is not past.
    /// </summary>
    public class Lizenz
    {
        /// <summary>
        /// Module under which a product's own entry, read from the Produkt element, is stored;
        /// Master looks products up by it, so Kalender stands for the product itself.
        /// </summary>
        private const ModulList MasterModul = ModulList.Kalender;

        public string OrgName { get; private set; }

        /// <summary>
        /// Every entry of the licence, valid or not.
        /// </summary>
        public LizenzModulListe UM4_Alt_licList { get; private set; }

        private Lizenz(string orgName)
        {
            // OrgName is never null, even when no name is given.
            OrgName = orgName ?? string.Empty;
            UM4_Alt_licList = new LizenzModulListe();
        }

        /// <summary>
        /// The licence of a database that holds none: every product and module as demo from start
        /// until limit, without licensed users.
        /// </summary>
        public static Lizenz Demo(DateTime start, DateTime limit)
        {
            Lizenz lic = new Lizenz(string.Empty);
            // Distinct drops repeated enum values, so each product and module pair is added once;
            // every entry has zero users and ValidityAlways false, so it counts only until limit.
            foreach (ProduktList produkt in Enum.GetValues(typeof(ProduktList)).Cast<ProduktList>().Distinct())
            {
                foreach (ModulList modul in Enum.GetValues(typeof(ModulList)).Cast<ModulList>().Distinct())
                {
                    lic.UM4_Alt_licList.Add(new LizenzModul
                    {
                        Product = produkt,
                        Modul = modul,
                        LicenseTypeString = LicenseTypes.Demo.Description(),
                        ValidityLimit = limit,
                        CreateLicensDatelse = start
                    });
                }
            }
            return lic;
        }

        /// <summary>
        /// A licence without any entry: nothing is licensed.
        /// </summary>
        public static Lizenz Empty()
        {
            return new Lizenz(string.Empty);
        }

        /// <summary>
        /// The licence of the text, or null when the text is no licence.
        /// </summary>
        public static Lizenz Parse(string licText)
        {
            // Null, empty or blank text yields null, the same as unreadable text.
            if (string.IsNullOrWhiteSpace(licText))
            {
                return null;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(licText);
                XmlElement root = doc.DocumentElement;
                if (root == null || root.Name != "Lizenz")
                {
                    return null;
                }
                Lizenz lic = new Lizenz(root.GetAttribute("OrgName"));
                // GetElementsByTagName searches all descendants, so Produkt elements are found at
                // any depth; each first adds its own entry under the master module, then one entry
                // per Modul element below it.
                foreach (XmlElement produktNode in root.GetElementsByTagName("Produkt"))
                {
                    // An unknown product or module name makes Enum.Parse throw, which the catch
                    // below turns into null.
                    ProduktList produkt = (ProduktList)Enum.Parse(typeof(ProduktList), produktNode.GetAttribute("Product"), true);
                    lic.UM4_Alt_licList.Add(ReadEntry(produktNode, produkt, MasterModul));
                    foreach (XmlElement modulNode in produktNode.GetElementsByTagName("Modul"))
                    {
                        ModulList modul = (ModulList)Enum.Parse(typeof(ModulList), modulNode.GetAttribute("Modul"), true);
                        lic.UM4_Alt_licList.Add(ReadEntry(modulNode, produkt, modul));
                    }
                }
                return lic;
            }
            catch (Exception)
            {
                // Malformed XML, bad numbers, bad dates and unknown names all end here, so one bad
                // entry rejects the whole licence.
                return null;
            }
        }

        private static LizenzModul ReadEntry(XmlElement node, ProduktList produkt, ModulList modul)
        {
            // ValidityAlways is set only by the exact text "true"; "True" or a missing attribute
            // reads as false.
            return new LizenzModul
            {
                Product = produkt,
                Modul = modul,
                LicenseTypeString = node.GetAttribute("LicenseType"),
                ActiveUsers = ReadInt(node, "ActiveUsers"),
                PasiveUsers = ReadInt(node, "PasiveUsers"),
                ValidityAlways = node.GetAttribute("ValidityAlways") == "true",
                ValidityLimit = ReadDate(node, "ValidityLimit"),
                CreateLicensDatelse = ReadDate(node, "Created")
            };
        }

        private static int ReadInt(XmlElement node, string name)
        {
            string value = node.GetAttribute(name);
            // A missing or empty attribute reads as 0; any other text must be an invariant
            // integer, or int.Parse throws into the catch of Parse.
            return value.Length == 0 ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        private static DateTime ReadDate(XmlElement node, string name)
        {
            string value = node.GetAttribute(name);
            // Dates must be exactly yyyy-MM-dd, e.g. "2030-12-31", and are read as midnight; a
            // missing attribute gives DateTime.MinValue, which IsValid treats as expired.
            return value.Length == 0 ? DateTime.MinValue : DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static bool IsValid(LizenzModul entry)
        {
            // Compares with the current local time: a limit of 2030-12-31 is midnight at the start
            // of that day, so the entry stops counting as soon as that day begins.
            return entry.ValidityAlways || entry.ValidityLimit >= DateTime.Now;
        }

        private LizenzModul Master(ProduktList produkt)
        {
            // The last matching entry wins when a product appears twice; validity is not checked
            // here, so callers test it themselves.
            return UM4_Alt_licList.LastOrDefault(e => e.Product == produkt && e.Modul == MasterModul);
        }

        private LizenzModul Entry(ModulList modul)
        {
            // Looks across all products: prefers the last valid entry for the module and falls
            // back to the last one of any validity, so limit and date queries still answer for an
            // expired module.
            return UM4_Alt_licList.LastOrDefault(e => e.Modul == modul && IsValid(e))
                ?? UM4_Alt_licList.LastOrDefault(e => e.Modul == modul);
        }

        public bool IsModulAktiviert(ModulList modul)
        {
            // True when any product holds a valid entry for the module; since product entries are
            // stored as Kalender, Kalender counts as active whenever any product's own entry is
            // valid.
            return UM4_Alt_licList.Any(e => e.Modul == modul && IsValid(e));
        }

        public bool IsZeiterfassungAktiviert()
        {
            LizenzModul master = Master(ProduktList.ZEITERFASSUNG);
            return master != null && IsValid(master);
        }

        public bool IsDemoLicens(ProduktList produkt)
        {
            LizenzModul master = Master(produkt);
            // Reads the type even when the entry has expired, comparing it with the Demo
            // description text.
            return master != null && master.LicenseTypeString == LicenseTypes.Demo.Description();
        }

        public string GetlicenseType(ProduktList produkt)
        {
            return TypeOf(Master(produkt));
        }

        public string GetlicenseType(ModulList modul)
        {
            return TypeOf(Entry(modul));
        }

        private static string TypeOf(LizenzModul entry)
        {
            // A missing or expired entry reports the NotActive description instead of its own
            // type.
            return entry != null && IsValid(entry) ? entry.LicenseTypeString : LicenseTypes.NotActive.Description();
        }

        /// <summary>
        /// The active users the valid entries of the product license together.
        /// </summary>
        public int GetActiveUsersCount(ProduktList produkt)
        {
            // Example: a valid product entry with 10 and a valid module entry with 5 give 15;
            // expired entries add nothing.
            return UM4_Alt_licList.Where(e => e.Product == produkt && IsValid(e)).Sum(e => e.ActiveUsers);
        }

        public int GetPasiveUsersCount(ProduktList produkt)
        {
            return UM4_Alt_licList.Where(e => e.Product == produkt && IsValid(e)).Sum(e => e.PasiveUsers);
        }

        public bool GetValidityAlways(ProduktList produkt)
        {
            LizenzModul master = Master(produkt);
            return master != null && master.ValidityAlways;
        }

        public bool GetValidityAlways(ModulList modul)
        {
            LizenzModul entry = Entry(modul);
            return entry != null && entry.ValidityAlways;
        }

        /// <summary>
        /// DateTime.MinValue when the licence does not hold the product.
        /// </summary>
        public DateTime GetValidityLimit(ProduktList produkt)
        {
            LizenzModul master = Master(produkt);
            // The limit is returned even when it has passed.
            return master != null ? master.ValidityLimit : DateTime.MinValue;
        }

        /// <summary>
        /// DateTime.MinValue when the licence does not hold the module.
        /// </summary>
        public DateTime GetValidityLimit(ModulList modul)
        {
            LizenzModul entry = Entry(modul);
            return entry != null ? entry.ValidityLimit : DateTime.MinValue;
        }

        public DateTime GetCreateDate(ModulList modul)
        {
            LizenzModul entry = Entry(modul);
            return entry != null ? entry.CreateLicensDatelse : DateTime.MinValue;
        }

        public List<LizenzModul> GetModuleMitAktiveBenutzer(ProduktList produkt)
        {
            // Validity is not checked, so expired entries with users are listed too.
            return UM4_Alt_licList.Where(e => e.Product == produkt && e.ActiveUsers > 0).ToList();
        }

        public List<LizenzModul> GetModuleMitPassiveBenutzer(ProduktList produkt)
        {
            return UM4_Alt_licList.Where(e => e.Product == produkt && e.PasiveUsers > 0).ToList();
        }

        public List<ModulList> GetModulsFrom(ProduktList produkt)
        {
            // Distinct gives each module once even when the product has several entries for it;
            // the product's own entry appears as Kalender.
            return UM4_Alt_licList.Where(e => e.Product == produkt).Select(e => e.Modul).Distinct().ToList();
        }
    }
}
