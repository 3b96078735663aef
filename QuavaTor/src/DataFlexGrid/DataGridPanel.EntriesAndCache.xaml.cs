/*
 * Keeps a per-row, per-day cell cache for the calendar grid in step with the visible period, and
 * draws single calendar entries as shapes on entryCanvas. UpdateDataGridCache moves or widens the
 * cached window (CacheStartDate to CacheEndDate) toward EntryStartDate to EntryEndDate within a
 * month cap. It first drops days through RemoveFromDataGridCache, then adds empty cells and fills
 * them through AddToDataGridCache. UpdateNewEntrysInGrid handles changed entries: it resets the
 * cached cells of the owner's and deputies' rows, erases their shapes with RemoveEntryInGrid,
 * refills the cache and redraws through AddOneEntryInGrid and GetOneEntryRectangle.
 * CreateDataGridCache must run first, because every other method indexes FlexGridDataCache by
 * header.No.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.UserManagement;
using QuavaTor;
using QuavaTor.Businnes;
using QuavaTor.Services;
using Evrolor.Common;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq.Expressions;

namespace QuavaTor.DataFlexGrid
{
  /// <summary>
  /// Interaction logic for DataGridPanel.xaml
  /// </summary>
  public partial class DataGridPanel : UserControl
  {
    /// <summary>
    /// Processes each (old, new) entry pair in turn. A pair whose new status is "CREATE" is skipped
    /// entirely. For every other pair the method detaches the entry list, resets cached cells,
    /// erases the drawn shapes, refills the cache, redraws the entries and then rebinds the list.
    /// </summary>
    public void UpdateNewEntrysInGrid(List<KeyValuePair<CalendarEntry, CalendarEntry>> pairEntrys)
    {
      foreach (KeyValuePair<CalendarEntry, CalendarEntry> pairEntry in pairEntrys)
      {
        CalendarEntry oldEntry = pairEntry.Key;
        CalendarEntry newEntry = pairEntry.Value;

        if (newEntry.ActualStatus != "CREATE")
        {
          // The list control is detached while listAllCalendarEntryForBinding is edited below. It
          // is attached to the same list again only at the end of this pair's processing.
          mainWindow.masterTabUM.lstAllEntries.ItemsSource = null;

          // Union of the old and new entry days, clamped to the cached period. For example, old
          // days 3–5, new days 4–8 and cached days 1–6 give days 3–6.
          DateTime entryStart = new DateTime(Math.Max(new DateTime(Math.Min(oldEntry.EntryStart.Ticks, newEntry.EntryStart.Ticks)).Ticks, (this.CacheStartDate ?? this.EntryStartDate).Ticks));
          // If the old and new entries both lie outside the cached period, entryStart ends up
          // later than entryEnd, and the day loop below then runs zero times.
          DateTime entryEnd = new DateTime(Math.Min(new DateTime(Math.Max(oldEntry.EntryEnd.Ticks, newEntry.EntryEnd.Ticks)).Ticks, (this.CacheEndDate ?? this.EntryEndDate).Ticks));

          // The search runs over leftHeader_ALL, which holds all rows and not only the visible
          // leftHeader, so every row of the owner is refreshed, including rows that are not shown.
          List<Evrolor.Common.FlexGrid_LeftHeader> userHeader = leftHeader_ALL.FindAll(l => l.IsMitarbeiter() && l.ContextId == (long)newEntry.User.ID);

          List<Evrolor.Common.FlexGrid_LeftHeader> deputyHeader = new List<Evrolor.Common.FlexGrid_LeftHeader>();
          // Deputy rows are kept apart from the owner rows because further down they are refilled
          // with entries fetched for the deputy's own ContextId.
          foreach (EvroLor.Utils.AbsenceUser deputy in newEntry.GetAllDeputys())
          {
            List<FlexGrid_LeftHeader> lst = leftHeader_ALL.FindAll(l => l.IsMitarbeiter() && l.ContextId == (long)deputy.ID);
            deputyHeader.AddRange(lst);
          }

            List<Evrolor.Common.FlexGrid_LeftHeader> allHeader = new List<FlexGrid_LeftHeader>();
            allHeader.AddRange(userHeader);
            allHeader.AddRange(deputyHeader);

            // Only cells that already exist in the cache are replaced with fresh empty cells. Days
            // missing from the cache stay missing, so this step never grows the cached window.
            foreach (FlexGrid_LeftHeader header in allHeader)
            {
                for (DateTime dt = entryStart; dt <= entryEnd; dt = dt.AddDays(1))
                {
                  PreVisualOneCell vc;
                  // The old cell is removed before the new one is added, because Dictionary.Add
                  // throws on a key that is already present.
                  if (FlexGridDataCache[header.No].TryGetValue(dt, out vc))
                  {
                    FlexGridDataCache[header.No].Remove(dt);
                    FlexGridDataCache[header.No].Add(dt, new PreVisualOneCell());
                  }
                }
            }

          //Hier Entry aus Stellvertreterliste entfernen
          StellvertreterEntries.RemoveAll(e => e.Id == oldEntry.ID);
          //jetzt auch aus den lokalen Einträgen entfernern
          if(mainWindow.masterTabUM.listAllCalendarEntryForBinding.Any(c => c.Id == oldEntry.ID))
          {
            // Index 0 always exists here because of the Any check above. Only the first entry with
            // a matching Id is removed.
            CalendarEntryLight el2delete = mainWindow.masterTabUM.listAllCalendarEntryForBinding.Where(c => c.Id == oldEntry.ID).ToList()[0];
            mainWindow.masterTabUM.listAllCalendarEntryForBinding.Remove(el2delete);
          }
          // Both lists are filled by the AddToCache calls through ref and are drawn once, after
          // all rows have been refilled.
          List<CalendarEntryLight> listStellvertreter = new List<CalendarEntryLight>();
          List<CommentControl> listComments = new List<CommentControl>();

          // RemoveEntryInGrid computes its own unclamped union of the old and new dates, so shapes
          // are erased even for days outside the cached period.
          RemoveEntryInGrid(pairEntry);

          foreach (FlexGrid_LeftHeader header in userHeader) 
          {
            // The end passed to AddToCache is exclusive, so one day is added to cover entryEnd
            // itself. For example, cached days 3–6 are passed as 3 up to 7.
            mainWindow.masterTabUM.AddToCache(entryStart
                                               , entryEnd.AddDays(1)
                                               , (ulong)header.ContextId
                                               , header.No
                                               , ref listStellvertreter
                                               , ref listComments);
          }
            // The owner's entries are redrawn only if the owner has a visible row and the new
            // entry overlaps the visible period. All of the owner's entries in the cleared range
            // are fetched again, not just this one, because RemoveEntryInGrid erased every tagged
            // shape there.
            if (leftHeader.Any(l => l.IsMitarbeiter() && l.ContextId == (long)newEntry.User.ID)
                  && newEntry.EntryEnd >= this.EntryStartDate
                  && newEntry.EntryStart <= this.EntryEndDate)
          {

                List<CalendarEntryLight> prelst = Facade.Instance.GetCalendarEntrieLightFromUser(newEntry.User.ID, entryStart, entryEnd);
                foreach (var entry in prelst)
                {
                    AddOneEntryInGrid(entry);
                }
            }
          
          // Deputy rows are refilled and redrawn without the visibility check. AddOneEntryInGrid
          // still draws only on visible rows whose user matches the entry.
          foreach (FlexGrid_LeftHeader header in deputyHeader)
          {
            mainWindow.masterTabUM.AddToCache(entryStart
                                               , entryEnd.AddDays(1)
                                               , (ulong)header.ContextId
                                               , header.No
                                               , ref listStellvertreter
                                               , ref listComments);


            List<CalendarEntryLight> prelst = Facade.Instance.GetCalendarEntrieLightFromUser((ulong)header.ContextId, entryStart, entryEnd);
            foreach (var entry in prelst)
            {
                        AddOneEntryInGrid(entry);
                    }
          }
          DrawStellvertreter(listStellvertreter);
          DrawCommentControl(listComments);

          //Hier Änderungen holen und lokal übernehmen
          mainWindow.masterTabUM.listAllCalendarEntryForBinding.Add(new CalendarEntryLight(newEntry));
          mainWindow.masterTabUM.lstAllEntries.ItemsSource = mainWindow.masterTabUM.listAllCalendarEntryForBinding;
        }
      }
    }



        /// <summary>
        /// Erases every tagged rectangle, TextShape and Polygon whose top-left corner lies within
        /// the affected rows and the day span from the earlier start to the later end of the two
        /// entries. The affected rows are those of the old entry's user or one of its deputies. The
        /// row counter advances for every header, not only employee rows, so that row × cellWidth
        /// matches the y offset used when the shapes were drawn.
        /// </summary>
        private void RemoveEntryInGrid(KeyValuePair<EvroLor.Utils.CalendarEntry, EvroLor.Utils.CalendarEntry> pair)
        {
          double top1;
          double top2;

          
        
          CalendarEntry oldEntry = pair.Key;
          CalendarEntry newEntry = pair.Value;

          DateTime entryStart = new DateTime(Math.Min(oldEntry.EntryStart.Ticks, newEntry.EntryStart.Ticks));
          DateTime entryEnd = new DateTime(Math.Max(oldEntry.EntryEnd.Ticks, newEntry.EntryEnd.Ticks));
          //Alle Rechtecke holen
          List<Rectangle> rectangleBorderList = GUIServices.GetLogicalChildCollection<Rectangle>(this.entryCanvas);
          List<TextShape> textBorderList = GUIServices.GetLogicalChildCollection<TextShape>(this.entryCanvas);
          List<Polygon> polygonBorderList = GUIServices.GetLogicalChildCollection<Polygon>(this.entryCanvas);
          GUIServices.GetLogicalChildCollection<Rectangle>(this.entryCanvas);
          List<TextShape> textFillList = GUIServices.GetLogicalChildCollection<TextShape>(this.entryCanvas);
          List<Polygon> polygonFillList = GUIServices.GetLogicalChildCollection<Polygon>(this.entryCanvas);

          //Dann Raster für die Löschung holen
          double left1 = FlexGridUtil.GetStartCoordinateX(entryStart, this.EntryStartDate) + FlexGridConstants.strokeThickness;
          double left2 = FlexGridUtil.GetStartCoordinateX(entryEnd, this.EntryStartDate) + FlexGridConstants.strokeThickness + FlexGridConstants.cellWidthNetto;
          int row = 0;
          foreach (Evrolor.Common.FlexGrid_LeftHeader header in this.leftHeader)
          {
            if (header.IsMitarbeiter())
            {
              if (oldEntry.User.ID == (ulong)header.ContextId || oldEntry.isDeputy((ulong)header.ContextId))
              {
                // The band is one row high. For example, with row 2, cellWidth 20, strokeThickness
                // 1 and cellWidthNetto 18, shapes whose top lies between 41 and 59 match.
                top1 = (row * cellWidth) + FlexGridConstants.strokeThickness;
                top2 = (row * cellWidth) + FlexGridConstants.strokeThickness + FlexGridConstants.cellWidthNetto;
                // The Tag != null test limits removal to shapes that carry a tag, as
                // GetOneEntryRectangle sets Tag = 1 on both its rectangle and its text. Untagged
                // children of the canvas are left in place.
                List<Rectangle> rectBorderToRemove = rectangleBorderList.FindAll(r => r.Margin.Top >= top1 && r.Margin.Top <= top2 && r.Margin.Left >= left1 && r.Margin.Left <= left2 && r.Tag != null);
                textFillList = textBorderList.FindAll(r => r.Y >= top1 && r.Y <= top2 && r.X >= left1 && r.X <= left2 && r.Tag != null);
                polygonFillList = polygonBorderList.FindAll(r => r.Margin.Top >= top1 && r.Margin.Top <= top2 && r.Margin.Left >= left1 && r.Margin.Left <= left2 && r.Tag != null);

                //und löschen
                foreach (Rectangle rectangle in rectBorderToRemove)
                  entryCanvas.Children.Remove(rectangle);
                foreach (TextShape rectangle in textFillList)
                  entryCanvas.Children.Remove(rectangle);
                foreach (Polygon rectangle in polygonFillList)
                  entryCanvas.Children.Remove(rectangle);
              }
            }
            row++;
          }
        }  
        /// <summary>
        /// Loads the full entry by Id to read ActualStatus and User, then draws it on every visible
        /// employee row whose ContextId equals the user's ID. Four refusal and cancellation
        /// statuses map to Disaproval, five pending statuses to Create, "PLAN" to Plan, and any
        /// other status to Normal. row counts all headers so that it matches the canvas row
        /// positions.
        /// </summary>
        public void AddOneEntryInGrid(CalendarEntryLight lightEntry)
        {
            int row = 0;
            // Each call does one Facade lookup of the full entry, in addition to the light entry
            // that the caller passes in.
            CalendarEntry entry = Facade.Instance.GetCalendarEntryByID(lightEntry.Id);
            foreach (Evrolor.Common.FlexGrid_LeftHeader header in this.leftHeader)
            {
                if (header.IsMitarbeiter() && entry.User.ID == (ulong)header.ContextId)
                {
                    if (entry.ActualStatus == "DISAPPROVAL" || entry.ActualStatus == "CANCELATION" || entry.ActualStatus == "CANCELAPPROVAL" || entry.ActualStatus == "DEPUTYDISAPPROVAL")
                    {
                        this.GetOneEntryRectangle(lightEntry, row, DrawEntryTyp.Disaproval);
                    }
                    else if (entry.ActualStatus == "CREATE" || entry.ActualStatus == "APPLICATION" || entry.ActualStatus == "DEPUTYAPPROVAL" || entry.ActualStatus == "PARTIALAPPROVAL" || entry.ActualStatus == "CANCELAPPLICATION")
                    {
                        this.GetOneEntryRectangle(lightEntry, row, DrawEntryTyp.Create);
                    }
                    else if (entry.ActualStatus == "PLAN")
                    {
                        this.GetOneEntryRectangle(lightEntry, row, DrawEntryTyp.Plan);
                    }
                    else
                    {
                        this.GetOneEntryRectangle(lightEntry, row, DrawEntryTyp.Normal);
                    }
                }
                row++;
            }
        }
        /// <summary>
        /// Computes width, left edge and label from EntryDayTime.ID and from where the entry lies
        /// relative to the visible period. It then picks fill, opacity and text colour from typ,
        /// and adds one rectangle and one TextShape, both with Tag = 1. An EntryDayTime ID other
        /// than the three handled leaves width and left at 0 and the label empty.
        /// </summary>
        private void GetOneEntryRectangle(CalendarEntryLight entry, int entryRow, DrawEntryTyp typ)
        {
            Rectangle entryRectangle = new Rectangle();
            System.Windows.Media.Color foreColor = entry.LightType.ForeColor;
            System.Windows.Media.Color backColor = entry.LightType.BackColor;
            
            entryRectangle.Height = this.CellWidthNetto;
            double width = 0;
            double top = 0;
            double left = 0;
            string lbl = string.Empty;
            float fontSize = (float)FlexGridConstants.fontSize;
            double days = 0d;
            switch (entry.EntryDayTime.ID)
            {
            case "ALL_DAY":
                // The entry lies entirely inside the visible period, so it is EntryDaysCount cells
                // wide less one stroke. For example, 3 days with cellWidth 20 and stroke 1 give a
                // width of 59. An afternoon start shifts the bar half a cell right and shortens
                // it, and a morning end shortens it again, so both together give 39 starting at
                // left + 10.
                if (entry.EntryStart >= this.EntryStartDate && entry.EntryEnd < this.EntryEndDate)
                {
                    width = cellWidth * entry.EntryDaysCount - FlexGridConstants.strokeThickness;
                    left = FlexGridUtil.GetStartCoordinateX(entry.EntryStart, this.EntryStartDate) + FlexGridConstants.strokeThickness;
                    if (entry.StartNachmittag)
                    {
                        width = width - (cellWidth / 2);
                        left = left + (cellWidth / 2);
                        days = days + 0.5;
                    }
                    if (entry.EndVormittag)
                    {
                        width = width - (cellWidth / 2);
                        days = days + 0.5;
                    }
                }
                else if (entry.EntryStart < this.EntryStartDate && entry.EntryEnd >= this.EntryEndDate)
                {
                    width = cellWidth * (EntryEndDate - EntryStartDate).TotalDays - FlexGridConstants.strokeThickness;
                    left = FlexGridConstants.strokeThickness;
                }
                else if (entry.EntryStart < this.EntryStartDate)
                {
                    width = cellWidth * ((entry.EntryEnd - this.EntryStartDate).TotalDays + 1) - FlexGridConstants.strokeThickness;
                    left = FlexGridConstants.strokeThickness;
                    if (entry.EndVormittag)
                    {
                        width = width - (cellWidth / 2);
                        days = days + 0.5;
                    }
                }
                else if (entry.EntryEnd >= this.EntryEndDate)
                {
                    // The entry starts inside the visible period and runs to or past its end.
                    // Unlike the branch above, this width has no +1. An afternoon start can then
                    // push the width below zero, which is clamped to 0.
                    width = cellWidth * (EntryEndDate - entry.EntryStart).TotalDays - FlexGridConstants.strokeThickness;
                    left = FlexGridUtil.GetStartCoordinateX(entry.EntryStart, this.EntryStartDate) + FlexGridConstants.strokeThickness;
                    if (entry.StartNachmittag)
                    {
                        width = width - (cellWidth / 2);
                        left = left + (cellWidth / 2);
                        days = days + 0.5;
                    }
                        if (width < 0)
                        {
                            width = 0;
                        }
                }
                // Restricted entries show only the absent or present label instead of the type
                // name. Text width is estimated as length × fontSize × 0.5, so 8 characters at
                // fontSize 10 need 40, and with a bar of 30 the label is cut to 2 characters.
                if (entry.IsRestricted)
                {
                    if (entry.LightType.IsAbsence)
                    {
                        lbl = lblAbsent;
                    }
                    else
                    {
                        lbl = lblPresent;
                    }
                    if (lbl.Length * fontSize * 0.5 > width)
                    {
                        lbl = lbl.Substring(0, 2);
                    }
                }
                else
                {
                    // AbsName falls back to ShortName when the estimate does not fit. ShortName is
                    // used as it is, without a further width check.
                    lbl = entry.LightType.AbsName;
                    if (lbl.Length * fontSize * 0.5 > width)
                    {
                        lbl = entry.LightType.ShortName;
                    }
                }
                break;
            // A morning entry is a half-cell bar on the left half of its start day. Its label is
            // cut to one character, so the label must be non-empty here.
            case "MORNING":
                width = (cellWidth / 2) - FlexGridConstants.strokeThickness;
                left = FlexGridUtil.GetStartCoordinateX(entry.EntryStart, this.EntryStartDate) + FlexGridConstants.strokeThickness;
                if (entry.IsRestricted)
                {
                    if (entry.LightType.IsAbsence)
                    {
                        lbl = lblAbsent;
                    }
                    else
                    {
                        lbl = lblPresent;
                    }
                }
                else
                {
                    lbl = entry.LightType.AbsName;
                }
                lbl = lbl.Substring(0, 1);
                break;
            // An afternoon entry is the same half-cell bar, shifted right by half a cell.
            case "AFTERNOON":
                width = (cellWidth / 2) - FlexGridConstants.strokeThickness;
                left = FlexGridUtil.GetStartCoordinateX(entry.EntryStart, this.EntryStartDate) + (cellWidth / 2) + FlexGridConstants.strokeThickness;
                if (entry.IsRestricted)
                {
                    if (entry.LightType.IsAbsence)
                    {
                        lbl = lblAbsent;
                    }
                    else
                    {
                        lbl = lblPresent;
                    }
                }
                else
                {
                    lbl = entry.LightType.AbsName;
                }
                lbl = lbl.Substring(0, 1);
                break;
            }
            entryRectangle.Width = width;
            // Rows are cellWidth apart, so row 3 with cellWidth 20 and stroke 1 gives a top of 61.
            top = entryRow * cellWidth + FlexGridConstants.strokeThickness;
            entryRectangle.Opacity = 0.7;
            switch (typ)
            {
            case DrawEntryTyp.Normal:
                // Completed restricted entries replace the type colours with black text on red for
                // an absence or on green otherwise. All other Normal entries keep their type
                // colours.
                if (entry.IsRestricted && entry.IsCompleted)
                {
                    foreColor = Colors.Black;
                    if (entry.LightType.IsAbsence)
                    {
                        backColor = Colors.Red;
                    }
                    else
                    {
                        backColor = Colors.Green;
                    }
                }
                // The gradient runs from a 60 % blend toward white at the top into the plain back
                // colour.
                entryRectangle.Fill = GetGradientBackground(Colors.White, backColor);
                break;
            case DrawEntryTyp.Disaproval:
                entryRectangle.Fill = this.GetDisaprovalBackground();
                foreColor = Colors.Black;
                break;
            case DrawEntryTyp.Stellvertreter:
                entryRectangle.Fill = this.GetStellvertreterBackground();
                foreColor = Colors.Black;
                lbl = mainWindow.masterTabUM.LabelStellvertreter;
                // The label may be up to 1.1 × the bar width by the estimate. Longer labels are
                // cut to width × 2.2 / fontSize characters, so a width of 30 at fontSize 10 keeps
                // 6 characters.
                if (lbl.Length * fontSize * 0.5 > width * 1.1)
                {
                    lbl = lbl.Substring(0, (int)((width * 2.2) / fontSize));
                }
                break;
            case DrawEntryTyp.Create:
                // Create and Plan use plain gray, overriding the 0.7 base opacity with 0.5 and
                // 0.25 respectively, so pending and planned entries look lighter than the others.
                entryRectangle.Fill = new SolidColorBrush(Colors.Gray);
                entryRectangle.Opacity = 0.5;
                foreColor = Colors.White;
                break;
            case DrawEntryTyp.Plan:
                entryRectangle.Fill = new SolidColorBrush(Colors.Gray);
                entryRectangle.Opacity = 0.25;
                foreColor = Colors.White;
                break;
            }
            entryRectangle.StrokeThickness = 0.0;
            entryRectangle.RadiusX = 3;
            entryRectangle.RadiusY = 3;
            entryRectangle.Margin = new Thickness(left, top, 0, 0);
            // RemoveEntryInGrid only erases shapes whose Tag is set.
            entryRectangle.Tag = 1;

            this.entryCanvas.Children.Add(entryRectangle);
            // Centres the text vertically inside the bar. For example, CellWidthNetto 18 and
            // fontSize 10 move it down by 4 − 1 = 3.
            top = top + ((CellWidthNetto - fontSize) / 2.0) - 1;
            // With labels hidden, an empty TextShape is still added, so each entry always adds two
            // children to the canvas.
            if (mainWindow.masterTabUM.bHideEntryLabels)
            {
                lbl = string.Empty;
            }
            TextShape dt = new TextShape(lbl, fontSize, foreColor, left, top, FontWeights.Bold);
            dt.Opacity = 0.85;
            dt.Tag = 1;
            this.entryCanvas.Children.Add(dt);
        }
        /// <summary>
        /// Builds the top colour by moving colorBottom intOpacity percent toward colorTop in each
        /// channel, with integer division. White over (200,0,0) at 60 gives r = 60·55/100 + 200 =
        /// 233 and g = b = 153. The gradient reaches colorBottom at 70 % of the height and stays
        /// solid below that.
        /// </summary>
        private Brush GetGradientBackground(System.Windows.Media.Color colorTop, System.Windows.Media.Color colorBottom, int intOpacity = 60)
        {
          int r = (intOpacity * (colorTop.R - colorBottom.R)) / 100 + colorBottom.R;
          int g = (intOpacity * (colorTop.G - colorBottom.G)) / 100 + colorBottom.G;
          int b = (intOpacity * (colorTop.B - colorBottom.B)) / 100 + colorBottom.B;

          Color backtop = System.Windows.Media.Color.FromRgb((byte)r, (byte)g, (byte)b);
          return new LinearGradientBrush
              {
                  StartPoint = new System.Windows.Point(0, 0),
                  EndPoint = new System.Windows.Point(0, 0.7),
                  GradientStops =
                  {
                      new GradientStop(backtop,0),
                      new GradientStop(colorBottom,1)
                  }
              };
        }
        /// <summary>
        /// Returns a tile cellWidth/3 square holding one red line from bottom-left to top-right.
        /// Viewport and Viewbox are the same size, so tiling yields unscaled diagonal red hatching.
        /// </summary>
        private Brush GetDisaprovalBackground()
        {
            VisualBrush brushNew1 = new VisualBrush
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, cellWidth/3.0, cellWidth/3.0),
                ViewportUnits = BrushMappingMode.Absolute
            };
            LineGeometry geo1 = new LineGeometry(new System.Windows.Point(0, cellWidth/3), new System.Windows.Point(cellWidth/3, 0));
            Path p1 = new Path();
            p1.Data = geo1;
            p1.Stroke = Brushes.Red;
            p1.StrokeThickness = FlexGridConstants.strokeThickness;
            brushNew1.Viewbox = new Rect(0, 0, cellWidth/3, cellWidth/3);
            brushNew1.ViewboxUnits = BrushMappingMode.Absolute;
            brushNew1.Visual = p1;
            return brushNew1;

        }
        /// <summary>
        /// Same tiling as the red brush, but with a black line from top-left to bottom-right, so
        /// its hatching slants the opposite way.
        /// </summary>
        private Brush GetStellvertreterBackground()
        {
            VisualBrush brushNew1 = new VisualBrush
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, cellWidth/3.0, cellWidth/3.0),
                ViewportUnits = BrushMappingMode.Absolute
            };
            LineGeometry geo1 = new LineGeometry(new System.Windows.Point(0, 0), new System.Windows.Point(cellWidth/3, cellWidth/3));
            Path p1 = new Path();
            p1.Data = geo1;
            p1.Stroke = Brushes.Black;
            p1.StrokeThickness = FlexGridConstants.strokeThickness;
            brushNew1.Viewbox = new Rect(0, 0, cellWidth/3, cellWidth/3);
            brushNew1.ViewboxUnits = BrushMappingMode.Absolute;
            brushNew1.Visual = p1;
            return brushNew1;

        }
        /// <summary>
        /// Returns a tile cellWidthNetto square with counts + 1 = 6 gray horizontal lines spaced
        /// width/6 apart. For a width of 18 the lines sit at y = 0, 3, 6, 9, 12 and 15.
        /// </summary>
        private Brush GetUserNotWorkingBackground()
        {
            int counts = 5;
            double width = FlexGridConstants.cellWidthNetto;
            VisualBrush brushNew11 = new VisualBrush();
            brushNew11.TileMode = TileMode.Tile;
            brushNew11.Viewport = new Rect(0, 0, width, width);
            brushNew11.ViewportUnits = BrushMappingMode.Absolute;
            Canvas canvasBorderHelp1 = new Canvas();
            double help = width / (counts + 1);
            for (int i = 0; i <= counts; i++)
            {
                Line li1 = new Line();
                li1.X1 = 0;
                li1.Y1 = help * i;
                li1.X2 = width;
                li1.Y2 = help * i;
                li1.Stroke = Brushes.Gray;
                li1.Opacity = 0.8;
                li1.StrokeThickness = 1;
                canvasBorderHelp1.Children.Add(li1);
            }
            brushNew11.Viewbox = new Rect(0, 0, width, width);
            brushNew11.ViewboxUnits = BrushMappingMode.Absolute;
            brushNew11.Visual = canvasBorderHelp1;
            return brushNew11;
        }
        private Brush GetColorBackground(System.Windows.Media.Color color)
        {
            return new SolidColorBrush
            {
                  Color = color
            };
        }

        /// <summary>
        /// Makes the cache cover the visible period, with the whole cached window limited to
        /// BisnisCacheMonthMax months. cacheStart and cacheEnd mark the new days to load, with the
        /// end exclusive. startDate and endDate become the new window bounds. The remove dates,
        /// when set, mark days to drop first.
        /// </summary>
        public void UpdateDataGridCache()
        {
            DateTime cacheStart = DateTime.Now;
            DateTime cacheEnd = DateTime.Now;
            DateTime startDate;
            DateTime endDate;
            DateTime? removeStartDate = null;
            DateTime? removeEndDate = null;

            int maxCacheMonthCount = GlobalCache.Instance.BisnisCacheMonthMax;

            // No cache yet, for example after CreateDataGridCache, so exactly the visible period
            // is loaded.
            if (CacheStartDate == null)
            {
                cacheStart = EntryStartDate;
                cacheEnd = EntryEndDate;
                startDate = EntryStartDate;
                endDate = EntryEndDate;
            }
            else
            {
                if (EntryStartDate >= CacheStartDate && EntryEndDate <= CacheEndDate)
                {
                    return;
                }

                startDate = (DateTime)CacheStartDate;
                endDate = (DateTime)CacheEndDate;

                // The view starts before the cache, so the days from the new start up to the old
                // cache start are loaded.
                if (EntryStartDate < CacheStartDate)
                {
                    cacheStart = EntryStartDate;
                    cacheEnd = (DateTime)CacheStartDate;

                    startDate = EntryStartDate;

                    // The gap alone exceeds the cap, or the view also passes the old end, so the
                    // whole old window is dropped and only the visible period is fetched.
                    if (DateTimeUtil.MonthDifference(cacheStart, cacheEnd) > maxCacheMonthCount || EntryEndDate > CacheEndDate)
                    {
                        cacheEnd = EntryEndDate;
                        endDate = EntryEndDate;

                        removeStartDate = CacheStartDate;
                        removeEndDate = CacheEndDate;
                    }
                    else if (DateTimeUtil.MonthDifference(startDate, endDate) > maxCacheMonthCount)
                    {
                        endDate = startDate.AddMonths(maxCacheMonthCount);

                        removeStartDate = endDate;
                        removeEndDate = CacheEndDate;
                    }

                }
                else
                {
                    // This branch also covers a view that starts inside the cache. Loading then
                    // starts at the old CacheEndDate, so days between the old end and the view
                    // start are loaded as well.
                    if (EntryEndDate > CacheEndDate)
                    {
                        cacheStart = (DateTime)CacheEndDate;
                        cacheEnd = EntryEndDate;
                        endDate = EntryEndDate;

                        // The gap alone exceeds the cap, so the old window is dropped and only the
                        // visible period is loaded.
                        if (DateTimeUtil.MonthDifference(cacheStart, cacheEnd) > maxCacheMonthCount)
                        {
                            cacheStart = EntryStartDate;
                            startDate = EntryStartDate;

                            removeStartDate = CacheStartDate;
                            removeEndDate = CacheEndDate;
                        }
                        else if (DateTimeUtil.MonthDifference(startDate, endDate) > maxCacheMonthCount)
                        {
                            // Mirrors the case above for a view that moves later: the start is
                            // raised to end − cap months and older days are dropped.
                            startDate = endDate.AddMonths(-maxCacheMonthCount);

                            removeStartDate = CacheStartDate;
                            removeEndDate = startDate;
                        }
                    }
                }
            }

            // Removal runs before cells are added. When the load range overlaps the old window,
            // the old keys must be gone, or Dictionary.Add below would throw on a duplicate day.
            if (removeStartDate != null)
            {
                RemoveFromDataGridCache((DateTime)removeStartDate, (DateTime)removeEndDate);
            }

            // dt and userId record the last row and day reached, so a failing Add is logged with
            // that row's ContextId and date.
            DateTime dt = DateTime.MinValue;
            long userId = -1;

            try
            {

                foreach (var header in leftHeader_ALL)
                {
                    userId = header.ContextId;

                    // Every row in leftHeader_ALL, including department and date-list rows, gets
                    // an empty cell for each day from cacheStart up to the day before cacheEnd.
                    for (DateTime dtHlp = cacheStart; dtHlp < cacheEnd; dtHlp = dtHlp.AddDays(1))
                    {
                        dt = dtHlp;
                        PreVisualOneCell vc = new PreVisualOneCell();
                        FlexGridDataCache[header.No].Add(dtHlp, vc);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex, userId.ToString() + "; " + dt.ToShortDateString());
                throw ex;
            }

            // Filling needs the empty cells to exist already, as department rows look up their
            // cells with TryGetValue.
            this.AddToDataGridCache(cacheStart, cacheEnd);

            mainWindow.masterTabUM.RefreshAvailabilityForAll(cacheStart, cacheEnd);

            // The window bounds are set only after a successful fill. An exception leaves the old
            // bounds in place.
            CacheStartDate = startDate;
            CacheEndDate = endDate;
        }

        private void EmptyPartOfDataGridCache(DateTime startDate, DateTime endDate, int row)
        {
        }

        /// <summary>
        /// Drops the days from startDate up to the day before endDate in every cache row, from 0 to
        /// rowCacheCount − 1. It then keeps only the StellvertreterEntries and CommentCells that
        /// overlap the visible period, not those in the removed range.
        /// </summary>
        private void RemoveFromDataGridCache(DateTime startDate, DateTime endDate)
        {
            PreVisualOneCell vc = null;

            for (int inti = 0; inti < rowCacheCount; inti++)
            {
                for (DateTime dt = startDate; dt < endDate; dt = dt.AddDays(1))
                {
                    if (FlexGridDataCache[inti].TryGetValue(dt, out vc))
                    {
                        FlexGridDataCache[inti].Remove(dt);
                    }
                }
            }

            List<CalendarEntryLight> lstStellvertreter = new List<CalendarEntryLight>();
            foreach (CalendarEntryLight entry in this.StellvertreterEntries)
            {
                if (entry.EntryEnd >= this.EntryStartDate && entry.EntryStart < this.EntryEndDate)
                {
                    lstStellvertreter.Add(entry);
                }
            }

            this.StellvertreterEntries = lstStellvertreter;

            List<CommentControl> lstComment = new List<CommentControl>();
            foreach (CommentControl entry in this.CommentCells)
            {
                if (entry.Date >= this.EntryStartDate && entry.Date < this.EntryEndDate)
                {
                    lstComment.Add(entry);
                }
            }

            this.CommentCells = lstComment;
        }

        /// <summary>
        /// Fills the prepared cells row by row according to the header kind. Employee rows go to
        /// AddToCache, department rows are marked as Abteilung, and date-list rows go to
        /// AddOneDateListInFlexGridCache. HistorischeArbeitszeitManager's local cache is filled
        /// before the loop and switched off and cleared after it.
        /// </summary>
        private void AddToDataGridCache(DateTime startDate, DateTime endDate)
        {

            //Ab hier alles neu Holen
            PreVisualOneCell vc = null;
            StopUhr st = new StopUhr();
            st.StartWatch();
            int intRow = 1;
            HistorischeArbeitszeitManager.FillLocalCache();
            List<CalendarEntryLight> lst = null;
            List<CommentControl> lstc = null;
            // The local-cache flag is on only while the rows are filled and is reset after the
            // loop.
            HistorischeArbeitszeitManager.WorkWithLocalCache = true;

            foreach (var header in leftHeader_ALL)
            {
                if (header.IsMitarbeiter())
                {
                    mainWindow.masterTabUM.AddToCache(startDate, endDate, (ulong)header.ContextId, header.No, ref lst, ref lstc);
                }
                else if (header.IsAbteilung())
                {
                    for (DateTime dt = startDate; dt < endDate; dt = dt.AddDays(1))
                    {
                        // The cells for these days must already exist, as UpdateDataGridCache
                        // added them just before this call.
                        FlexGridDataCache[header.No].TryGetValue(dt, out vc);
                        vc.CellTyp = CellTypEnum.Abteilung;
                    }
                }
                else if (header.IsDateList())
                {
                    mainWindow.masterTabUM.AddOneDateListInFlexGridCache(startDate, endDate, header);
                  
                }
                intRow++;
            }
            //Lokalen Cache leeren
            HistorischeArbeitszeitManager.WorkWithLocalCache = false;
            HistorischeArbeitszeitManager.FRemoveLocalCache();
        }
        /// <summary>
        /// Allocates rowCacheCount empty day dictionaries, indexed by header.No, and clears the
        /// bounds, so the next UpdateDataGridCache loads the whole visible period.
        /// </summary>
        public void CreateDataGridCache()
        {
            //Default ist null, wenn was gecached ist, dann ist es grösser als null
            FlexGridDataCache = null;
            FlexGridDataCache =  new Dictionary<DateTime, PreVisualOneCell>[rowCacheCount];
            for (int rowCount = 0; rowCount < rowCacheCount; rowCount++)
            {
                FlexGridDataCache[rowCount] = new Dictionary<DateTime, PreVisualOneCell>();
            }
            CacheStartDate = null;
            CacheEndDate = null;
        }
    }
}
