/*
 * Builds view-model trees of holiday date lists, imports iCalendar files into date lists,
 * downloads holiday calendars named in a remote index, and works out which national and regional
 * holiday lists apply to a user. Most static methods pass straight through to DateListDB or
 * MitarbeiterService. The real logic sits in the recursive tree building, the two iCal line
 * parsers and the recursive walk up parent lists to a root list. ReadDownLoadList and
 * DownLoadFerien are instance methods that share the DownLoadUrl and DownLoadFile fields. The
 * first reads the index, and the second downloads each chosen file and hands it to
 * importUserDefinedICal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;

using EvroLor.Utils;
using EvroLor.CommonDatabase;
using EvroLor.Utils.Data.BL;
using Evrolor.CommonDatabase;
using Evrolor.Common;

namespace QuavaTor.Businnes.Service
{
    public class DateListService
    {
        #region props
        /// <summary>
        /// Base address for both the index and the calendar files. It is joined to file names with
        /// a '/', so a trailing slash here gives a doubled separator.
        /// </summary>
        public string DownLoadUrl;
        /// <summary>
        /// File name of the index under DownLoadUrl that ReadDownLoadList reads.
        /// </summary>
        public string DownLoadFile;
        #endregion props

        /// <summary>
        /// Wraps dateList in a DatelistVM linked to parent and copies each of its dates as a
        /// CalendarDateVM. It appends the node to parent's children and then recurses into each
        /// child list, so the whole subtree is mirrored depth first. The node is attached before
        /// its own children are built.
        /// </summary>
        public static void AddDateListNode(DatelistVM parent, Datelist dateList)
        {
            DatelistVM dl = new DatelistVM(dateList);
            dl.ParentVM = parent;
            foreach (CalendarDate calDate in dateList.Dates)
            {
                CalendarDateVM calVm = new CalendarDateVM(calDate);
                dl.DatesVM.Add(calVm);
            }
            parent.ChildrenVM.Add(dl);

            foreach (Datelist subDateList in dateList.Children)
            {
                AddDateListNode(dl, subDateList);
            }
        }



        /// <summary>
        /// Liefert alle Feiertage
        /// </summary>
        public static DatelistVM GetHolidaysDateListVM()
        {
            // A synthetic root with no parent holds every holiday list as a top-level child and
            // stands for no stored list itself.
            DatelistVM dlVM = new DatelistVM();
            dlVM.isRootNode = true;
            dlVM.ParentVM = null;

            DateListCollection dateList = MitarbeiterDB.GetHolidays();

            foreach (Datelist dl in dateList)
            {
                AddDateListNode(dlVM, dl);
            }
            return dlVM;
        }


        public static int SetRegionDateList(DatelistVM dlVM)
        {
            // Parent is taken from ParentVM just before saving, so the stored parent matches the
            // node's position in the view-model tree.
            dlVM.Parent = dlVM.ParentVM;
            return DateListDB.SetRegionDateList(dlVM);
        }

        public static ulong SetRegionHoliday(CalendarDateVM cal, int regionID)
        {
            return DateListDB.SetRegionHoliday(cal, regionID);
        }

        /// <summary>
        /// Reads an iCalendar file line by line into one TaggedTimeSpan per VEVENT. It returns an
        /// unsaved user-defined DatelistVM with one FIXED_DATE entry per event, named from SUMMARY
        /// and dated at the event's start day. A date that is not yyyyMMdd after trimming makes
        /// ParseExact throw out of this method.
        /// </summary>
        public static DatelistVM importICal(FileInfo iCalFile)
        {
            IEnumerable<string> lines = File.ReadLines(iCalFile.FullName);
            LinkedList<TaggedTimeSpan> timeSpanCollection = new LinkedList<TaggedTimeSpan>();
            string SybaseCommonFormat = "yyyyMMdd";
            bool dateFound = false;

            foreach (string s in lines)
            {
                if (s.StartsWith("BEGIN:VEVENT"))
                {
                    // Each BEGIN:VEVENT appends a fresh span, and later property lines fill
                    // timeSpanCollection.Last. dateFound stops lines outside an event, such as
                    // calendar-level properties, from touching it.
                    timeSpanCollection.AddLast(new TaggedTimeSpan());
                    dateFound = true;

                }
                else if (s.StartsWith("END:VEVENT"))
                {
                    dateFound = false;
                }
                else if (s.StartsWith("DTEND"))
                {
                    if (dateFound)
                    {
                        // Takes the value after the first colon, so parameters such as ;VALUE=DATE
                        // are skipped. A date-time like 20240101T120000 is then cut at T to
                        // 20240101.
                        string strDate = s.Substring(s.IndexOf(":") + 1);
                        if (strDate.Contains("T"))
                        {
                            strDate = strDate.Substring(0, strDate.IndexOf("T"));
                        }
                        // DTEND of an all-day iCalendar event is exclusive, so one day is taken
                        // off: DTEND 20240104 gives an inclusive end of 3 Jan 2024.
                        timeSpanCollection.Last.Value.EndDate = DateTime.ParseExact(strDate, SybaseCommonFormat, null).AddDays(-1);
                    }
                }
                else if (s.StartsWith("DTSTART"))
                {
                    if (dateFound)
                    {
                        string strDate = s.Substring(s.IndexOf(":") + 1);
                        if (strDate.Contains("T"))
                        {
                            strDate = strDate.Substring(0, strDate.IndexOf("T"));
                        }
                        timeSpanCollection.Last.Value.StartDate =
                            DateTime.ParseExact(strDate, SybaseCommonFormat, null);
                    }
                }
                else if (s.StartsWith("SUMMARY"))
                {
                    if (dateFound)
                    {
                        string info = s.Substring(s.IndexOf(":") + 1);
                        // Escaped semicolons are swapped for a placeholder so the cut at the first
                        // plain semicolon does not split them. Afterwards the remaining
                        // backslashes become spaces and the placeholder turns back into ';'. For
                        // example, 'A\;B;x' becomes 'A%,%B;x', then 'A%,%B', then 'A;B'.
                        info = info.Replace("\\;", "%,%");

                        if (info.Contains(";"))
                        {
                            info = info.Substring(0, info.IndexOf(";"));
                        }

                        timeSpanCollection.Last.Value.Tag = info.Replace("\\", " ").Replace("%,%", ";");

                    }
                }
            }

            DatelistVM retVal = new DatelistVM(0, string.Empty, DateListType.UserDefined);
            // The name is the part of the full path between the last backslash and the last dot,
            // with '_' turned into a space and '#' into ':'. For example, ...\Ferien_2024.ics
            // gives 'Ferien 2024'.
            retVal.DateListName = (iCalFile.FullName.Substring(iCalFile.FullName.LastIndexOf("\\") + 1,
                                      iCalFile.FullName.LastIndexOf(".") - 1 - iCalFile.FullName.LastIndexOf("\\"))
                                      .Replace("_", " ")).Replace("#", ":");

            // Every parsed event becomes one entry. An event that had no DTSTART line carries
            // DateTime's default value.
            foreach (TaggedTimeSpan ts in timeSpanCollection)
            {
                CalendarDateVM datum = new CalendarDateVM();
                datum.Name = ts.Tag;
                datum.DateValue = ts.StartDate;
                datum.CalendarDateType = DateListEntryType.FIXED_DATE.ToString();
                retVal.DatesVM.Add(datum);

            }

            return retVal;

        }

        /// <summary>
        /// Uses the same VEVENT parsing as importICal, plus URL capture and the calendar's
        /// X-WR-CALNAME. It returns a Ferien-typed Datelist rather than a view model, with one
        /// entry for every day of every event, so a holiday range becomes consecutive single dates.
        /// Any exception while reading, such as a bad date, is swallowed, and the events collected
        /// so far are still converted.
        /// </summary>
        public static Datelist importUserDefinedICal(FileInfo iCalFile)
        {
            IEnumerable<string> lines = File.ReadLines(iCalFile.FullName);
            LinkedList<TaggedTimeSpan> timeSpanCollection = new LinkedList<TaggedTimeSpan>();
            string SybaseCommonFormat = "yyyyMMdd";
            bool dateFound = false;
            string listname = String.Empty;

            try
            {
                foreach (string s in lines)
                {
                    if (s.StartsWith("BEGIN:VEVENT"))
                    {
                        timeSpanCollection.AddLast(new TaggedTimeSpan());
                        dateFound = true;

                    }
                    else if (s.StartsWith("END:VEVENT"))
                    {
                        // For events whose URL contains either of two school-holiday site
                        // addresses, one more day is taken off EndDate on top of the DTEND shift.
                        // Such a range therefore ends two days before its DTEND.
                        if (timeSpanCollection.Last.Value.Url != null)
                        {
                            if (timeSpanCollection.Last.Value.Url.Contains("http://www.schulferien.org")
                                || timeSpanCollection.Last.Value.Url.Contains("http://www.schulferien.eu"))
                            {
                                timeSpanCollection.Last.Value.EndDate = timeSpanCollection.Last.Value.EndDate.AddDays(-1);
                            }
                        }
                        dateFound = false;
                    }
                    else if (s.StartsWith("DTEND"))
                    {
                        if (dateFound)
                        {
                            string strDate = s.Substring(s.IndexOf(":") + 1);
                            if (strDate.Contains("T"))
                            {
                                strDate = strDate.Substring(0, strDate.IndexOf("T"));
                            }
                            timeSpanCollection.Last.Value.EndDate = DateTime.ParseExact(strDate, SybaseCommonFormat, null).AddDays(-1);
                        }
                    }
                    else if (s.StartsWith("DTSTART"))
                    {
                        if (dateFound)
                        {
                            string strDate = s.Substring(s.IndexOf(":") + 1);
                            if (strDate.Contains("T"))
                            {
                                strDate = strDate.Substring(0, strDate.IndexOf("T"));
                            }
                            timeSpanCollection.Last.Value.StartDate =
                                DateTime.ParseExact(strDate, SybaseCommonFormat, null);
                        }
                    }
                    else if (s.StartsWith("SUMMARY"))
                    {
                        if (dateFound)
                        {
                            string info = s.Substring(s.IndexOf(":") + 1);
                            info = info.Replace("\\;", "%,%");

                            if (info.Contains(";"))
                            {
                                info = info.Substring(0, info.IndexOf(";"));
                            }

                            timeSpanCollection.Last.Value.Tag = info.Replace("\\", " ").Replace("%,%", ";");

                        }
                    }
                    else if (s.StartsWith("URL"))
                    {
                        if (dateFound)
                        {
                            string url = s.Substring(s.IndexOf(":") + 1);

                            timeSpanCollection.Last.Value.Url = url;
                        }
                    }
                    else if (s.StartsWith("X-WR-CALNAME"))
                    {
                        // X-WR-CALNAME is read even outside a VEVENT. If it appears more than
                        // once, the last value wins.
                        listname = s.Substring(s.IndexOf(":") + 1);
                    }
                }
            }
            catch { }

            if (String.IsNullOrWhiteSpace(listname))
            {
                // Without a calendar name, the list is named after the file without its extension,
                // using the same '_' and '#' replacements as importICal.
                listname = Path.GetFileNameWithoutExtension(iCalFile.Name).Replace("_", " ").Replace("#", ":");
            }

            Datelist retVal = new Datelist(0, listname, DateListType.Ferien);


            foreach (TaggedTimeSpan ts in timeSpanCollection)
            {
                CalendarDateVM datum = new CalendarDateVM();
                // datum only carries the name and the moving day into AddDate. The CalendarDateVM
                // itself is not added to the list.
                datum.Name = ts.Tag;
                datum.DateValue = ts.StartDate;
                datum.CalendarDateType = DateListEntryType.FIXED_DATE.ToString();

                // The do-while always adds the start day and then each day up to and including
                // EndDate: start 1 Jan with EndDate 3 Jan adds 1, 2 and 3 Jan. An EndDate at or
                // before the start still gives the one start day.
                do
                {
                    AddDate(ref retVal, datum.Name, datum.DateValue);
                    datum.DateValue = datum.DateValue.AddDays(1);
                }
                while (datum.DateValue <= ts.EndDate);
            }

            return retVal;
        }


        /// <summary>
        /// Fuegt ein Datum in die DateList hinzu, falls das Datum bereits vorhanden ist wird es entfernt und neu angelegt
        /// </summary>
        /// <param name="dl">Zielkollektion</param>
        /// <param name="name">Beschreibung</param>
        /// <param name="d">Datum</param>
        public static void AddDate(ref Datelist dl, string name, DateTime d)
        {
            // Scans a copy of dl.Dates so that removing from the real collection does not disturb
            // the loop. Only the first entry with an equal DateValue (time of day included) is
            // dropped. Overlapping events therefore leave one entry per day, named after the event
            // added last.
            List<CalendarDate> alle = new CalendarDateList();
            alle.AddRange(dl.Dates);

            foreach (CalendarDate c in alle)
            {
                if (c.DateValue == d)
                {
                    dl.Dates.Remove(c);
                    break;
                }
            }

            CalendarDate cd = new CalendarDate();
            cd.Name = name;
            cd.DateValue = d;
            cd.CalendarDateType = DateListEntryType.FIXED_DATE;
            dl.Dates.Add(cd);

        }


        public static Boolean DeleteDateList(DatelistVM dl)
        {
            return DateListDB.DeleteDateList(dl);
        }


        public static Boolean DeleteDateList(Datelist dl)
        {
            return DateListDB.DeleteDateList(dl);
        }

        public static Boolean DeleteRegionHoliday(ulong calendarDateID)
        {
            return DateListDB.DeleteRegionHoliday(calendarDateID);
        }






        public static DateListCollection GetUserDefinedDateLists()
        {
            return DateListDB.GetUserDefinedDateLists();
        }


        public static DateListCollection GetUserDefinedDateListsOfOrganisationalUnit(int orgUnitId)
        {
            // The OrganisationalUnit handed to the DB layer has only its ID set.
            return DateListDB.GetUserDefinedDateListsOfOrganisationalUnit(new EvroLor.UserManagement.OrganisationalUnit() { ID = orgUnitId });
        }

        public static void ClearOrganisationalUnitDateLists(int orgUnitId)
        {
            // Unlike the query above, these two load the full unit through AbteilungService before
            // calling DateListDB.
            DateListDB.ClearOrganisationalUnitDateLists(AbteilungService.GetAbteilung(orgUnitId));
        }

        public static void SetDateListToOrganisationalUnit(int orgUnitId, Datelist dl)
        {
            DateListDB.SetDateListToOrganisationalUnit(AbteilungService.GetAbteilung(orgUnitId), dl);
        }





        public static int SetDateList(Datelist dl)
        {
            return DateListDB.SetDateList(dl);
        }

        /// <summary>
        /// Liefert die nach User oder angemeldeten User gültigen National Feiertage
        /// </summary>
        /// <param name="userId">Optional sonst wird der angemeldete user genommen</param>
        public static Datelist GetNationalDatelist(ulong? userId = null)
        {
            // Zuerst die Region ermitteln
            Datelist region;

            // Without userId, the logged-in user's region is used. A region with ID 0 falls back
            // to the root list named Deutschland. A region that has a parent is replaced by its
            // root list through GetNationalDatelistRecursive; for example, a city list under a
            // state list under a country list yields the country list.
            if (!userId.HasValue)
                region = MitarbeiterService.GetRegionOfUser(MitarbeiterService.GetLoggedUser().ID);
            else
                region = MitarbeiterService.GetRegionOfUser(userId.Value);

            // Ist die Region leer wird wird die Deutschland Liste geliefert
            if (region.DateListID == 0)
                region = GetDeutschlandDatelist();

            // Keine Region für den Mitarbeiter -> leere Liste
            if (region == null)
                region = new Datelist();
            // Hat die Region eine übergeordnete Region, wird die nationale Liste rekursiv ermittelt
            else
                if (region.Parent.DateListID != 0)
            region = GetNationalDatelistRecursive(region.DateListID);

            return region;
        }

        /// <summary>
        /// Returns the first holiday list named exactly Deutschland whose parent ID is 0, or null
        /// when no list matches.
        /// </summary>
        private static Datelist GetDeutschlandDatelist()
        {
            Datelist retVal = null;
            DateListCollection holidays = MitarbeiterService.GetHolidays();

            foreach (Datelist dl in holidays)
            {
                if (dl.DateListName == "Deutschland" && dl.Parent.DateListID == 0)
                {
                    retVal = dl;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Finds the list with dateListId in the holiday collection and follows parent IDs upward
        /// until it reaches a list whose parent ID is 0, which it returns. It returns null when an
        /// ID along the chain is not in the collection. Each step fetches the collection again
        /// through MitarbeiterService.GetHolidays.
        /// </summary>
        public static Datelist GetNationalDatelistRecursive(int dateListId)
        {
            Datelist retVal = null;
            DateListCollection holidays = MitarbeiterService.GetHolidays();

            foreach (Datelist dl in holidays)
            {
                if (dl.DateListID == dateListId)
                {
                    if (dl.Parent.DateListID == 0)
                    {
                        retVal = dl;
                        break;
                    }
                    else
                    {
                        retVal = GetNationalDatelistRecursive(dl.Parent.DateListID);
                        break;
                    }
                }
            }
            return retVal;
        }



        /// <summary>
        /// Liefert alle regionalen Feiertage
        /// </summary>
        public static List<CalendarDateExtend> GetRegionalCalendarDatelist()
        {
            // Ergebnis
            List<CalendarDateExtend> regionalDates = new List<CalendarDateExtend>();

            // Collects the dates of every holiday list, other than the national one, whose root
            // list is the national list, and tags each date with its list name. A date whose ID is
            // already present is skipped, so a date shared by two lists keeps the first list's
            // name.
            Datelist national = GetNationalDatelist();
            if (national != null)
            {
                DateListCollection holidays = MitarbeiterService.GetHolidays();
                foreach (Datelist dl in holidays)
                {
                    if (dl.DateListID != national.DateListID)
                    {
                        // Alle Feiertage über den Nationalen Feiertag ermitteln
                        if (dl.DateListID != 0) // 0 = alleFeiertage listeeintrag, repräsentiert nicht DB Eintrag
                        {
                            if (GetNationalDatelistRecursive(dl.DateListID).DateListID == national.DateListID)
                            {
                                foreach (CalendarDate date in dl.Dates)
                                {
                                    if (!regionalDates.Exists(d => d.ID == date.ID))
                                    {
                                        CalendarDateExtend dateExt = new CalendarDateExtend(date);

                                        dateExt.DateListName = dl.DateListName;
                                        regionalDates.Add(dateExt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return regionalDates;
        }


        public static Boolean GetIsRegionHoliday(AbsenceUser absenceUser, DateTime tag)
        {
            bool retVal = false;
            // True when any of the user's current region holidays has VacationSubtractionValue 0
            // and, resolved for the year of tag, equals tag exactly, time of day included.
            if (absenceUser.ActualRegionHolidays.Any(cd => cd.VacationSubtractionValue == 0 && cd.GetHolidayValue(tag.Year) == tag))
            {
                retVal = true;
            }
            return retVal;
        }


        /// <summary>
        /// Downloads the index into memory and turns each line that is neither blank nor starting
        /// with '#' into a FerienImport, numbered from 1 in reading order. Any failure, such as a
        /// network error, a line with fewer than three fields or a bad date, clears the list, logs
        /// the error and returns it empty. The caller never gets a partial index.
        /// </summary>
        public List<FerienImport> ReadDownLoadList()
        {
            List<FerienImport> retVal = new List<FerienImport>();
             try
            {
                WebClient wc = new WebClient();
                MemoryStream stream = new MemoryStream();
                wc.OpenRead(DownLoadUrl + "/" + DownLoadFile).CopyTo(stream);
                stream.Seek(0, SeekOrigin.Begin);

                StreamReader reader = new StreamReader(stream);

                // Peek returns -1 at the end of the stream, which ends the loop.
                while (reader.Peek() > 0)
                {
                    String line = reader.ReadLine();
                    if (!line.StartsWith("#") && !String.IsNullOrWhiteSpace(line))
                    {
                        FerienImport ferien = new FerienImport();
                        // Fields are text%file%yyyy-MM-dd with an optional fourth year field. For
                        // example, 'Sommer%a_2024.ics%2024-07-29%2024' gives Text 'Sommer',
                        // FileName 'a_2024.ics', Jahr '2024' and Datum as 29 Jul 2024 in the
                        // current culture's short date format.
                        String[] splittedArray = line.Split('%');
                        ferien.Text = splittedArray[0];
                        if (splittedArray.Length > 3)
                        {
                            ferien.Jahr = splittedArray[3];
                        }
                        ferien.Datum = DateTime.ParseExact(splittedArray[2], "yyyy-MM-dd", null).ToShortDateString();
                        ferien.FileName = splittedArray[1];
                        ferien.ID = retVal.Count() + 1;
                        retVal.Add(ferien);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.Clear();
                AppLogManager.Error(ex, LogAppModul.ERROR);
            }

            return retVal;
         
        }

        /// <summary>
        /// Downloads each selected entry's file, with FileName taken relative to DownLoadUrl, into
        /// the temp folder and imports it through importUserDefinedICal. It returns one Datelist
        /// per entry in list order and writes nothing to the database. A failed download throws out
        /// of the method, and the lists already built are lost.
        /// </summary>
        public DateListCollection DownLoadFerien(List<FerienImport> ferienImportList)
        {
            DateListCollection retVal = new DateListCollection();

            // Files are saved under the user's temp folder in Evrolor\Suite; any old copy is
            // deleted first, and File.Delete does nothing if the file is missing.
            String tempPath = Path.GetTempPath() + @"Evrolor\Suite\";
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            WebClient wc = new WebClient();

            foreach (FerienImport ferien in ferienImportList)
            {
                // Path.GetFileName drops any folders in FileName, so remote files with the same
                // name share one temp file. Each is overwritten in turn before it is read.
                String tempFile = Path.Combine(tempPath, Path.GetFileName(ferien.FileName));
                File.Delete(tempFile);
                String fileremote = DownLoadUrl + "/" + ferien.FileName;

                wc.DownloadFile(fileremote, tempFile);
                Datelist dl = DateListService.importUserDefinedICal(new FileInfo(tempFile));
                retVal.Add(dl);
            }

            return retVal;
        }


        public static List<CalendarDate> ErmittleAlleCalendarDate()
        {
            return DateListDB.ErmittleAlleCalendarDate();
        }

        public static List<Datelist> ErmittleDatelistOhneId(Int32 ohneTypId)
        {
            return DateListDB.ErmittleDatelistOhneId(ohneTypId);
        }

        public static Dictionary<ulong, int> GetUser_has_DateList(ref DateListCollection holidays)
        {
            return DateListDB.GetUser_has_DateList(ref holidays);
        }
    }


    /// <summary>
    /// One entry of the holiday download index as filled by ReadDownLoadList; Datum holds the
    /// already formatted date text.
    /// </summary>
    public class FerienImport
    {
        public int ID { get;set;}
        public String Text { get; set; }
        public String FileName { get; set; }
        public String Datum { get; set; }
        /// <summary>
        /// Kept when the index line has no fourth year field.
        /// </summary>
        public String Jahr { get; set; } = "----";

        public Boolean Checked { get; set; }
    }
}
