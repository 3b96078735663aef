/*
 * Builds a fixed, in-memory list of lands, each with its regions, entirely in the constructor of
 * Laendercodeliste. Nothing is loaded from outside, so the content is the same on every
 * construction. The list holds Germany with sixteen regions, Switzerland with two, and a final
 * placeholder land whose code and name are "-" with one matching placeholder region. Each region
 * code is the land code, a hyphen and two letters.
 */
using System.Windows;

using System.Collections.Generic;

using Evrolor.Suite.Core.Services;
using EvroLor.UserManagement;
using EvroLor.Utils.Data.DAL;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;

namespace QuavaTor
{
     /// <summary>
     /// Holds one region. The code is a public field while the name is a property, so WPF data
     /// binding can resolve only the name.
     /// </summary>
     internal class Region
     {
          public string RegionCode;
          public string RegionName { get; set; }
     }
     /// <summary>
     /// Regions stays null unless it is assigned; the constructor below assigns it for each of the
     /// three lands it creates.
     /// </summary>
     internal class Land
     {
          public string LandCode;
          public string LandName { get; set; }
          public List<Region> Regions;
     }
     internal class Laendercodeliste
     {
          /// <summary>
          /// Filled in the order Germany, Switzerland, placeholder, so the placeholder is always
          /// the last entry.
          /// </summary>
          public List<Land> Lands = new List<Land>();

          /// <summary>
          /// Each land is created, its Regions list is set up before any region is added, and then
          /// the land is appended to Lands.
          /// </summary>
          public Laendercodeliste()
          {
                 Land DE = new Land();
                  DE.LandCode = "DE";
                  DE.LandName = "Deutschland";
                  DE.Regions = new List<Region>();
                  DE.Regions.Add(new Region { RegionCode = "DE-BW", RegionName = "Baden-Württemberg" });
                  DE.Regions.Add(new Region { RegionCode = "DE-BY", RegionName = "Bayern" });
                  DE.Regions.Add(new Region { RegionCode = "DE-BE", RegionName = "Berlin" });
                  DE.Regions.Add(new Region { RegionCode = "DE-BB", RegionName = "Brandenburg" });
                  DE.Regions.Add(new Region { RegionCode = "DE-HB", RegionName = "Bremen" });
                  DE.Regions.Add(new Region { RegionCode = "DE-HH", RegionName = "Hamburg" });
                  DE.Regions.Add(new Region { RegionCode = "DE-HE", RegionName = "Hessen" });
                  DE.Regions.Add(new Region { RegionCode = "DE-MV", RegionName = "Mecklenburg-Vorpommern" });
                  DE.Regions.Add(new Region { RegionCode = "DE-NI", RegionName = "Niedersachsen" });
                  DE.Regions.Add(new Region { RegionCode = "DE-NW", RegionName = "Nordrhein-Westfalen" });
                  DE.Regions.Add(new Region { RegionCode = "DE-RP", RegionName = "Rheinland-Pfalz" });
                  DE.Regions.Add(new Region { RegionCode = "DE-SL", RegionName = "Saarland" });
                  DE.Regions.Add(new Region { RegionCode = "DE-SN", RegionName = "Sachsen" });
                  DE.Regions.Add(new Region { RegionCode = "DE-ST", RegionName = "Sachsen-Anhalt" });
                  DE.Regions.Add(new Region { RegionCode = "DE-SH", RegionName = "Schleswig-Holstein" });
                  DE.Regions.Add(new Region { RegionCode = "DE-TH", RegionName = "Thüringen" });
                  Lands.Add(DE);

                  // Switzerland gets only two regions here, Aargau and Appenzell Ausserrhoden.
                  Land CH = new Land();
                  CH.LandCode = "CH";
                  CH.LandName = "Schweiz";
                  CH.Regions = new List<Region>();
                  CH.Regions.Add(new Region { RegionCode = "CH-AG", RegionName = "Aargau" });
                  CH.Regions.Add(new Region { RegionCode = "CH-AR", RegionName = "Appenzell Ausserrhoden" });
                  Lands.Add(CH);

                 // Placeholder entry whose land and region code and name are all "-", giving a
                 // choice of "none" a land and region to select.
                 Land xx = new Land();
                  xx.LandCode = "-";
                  xx.LandName = "-";
                  xx.Regions = new List<Region>();
                  xx.Regions.Add(new Region { RegionCode = "-", RegionName = "-" });
                  Lands.Add(xx);
          }
     }
}
