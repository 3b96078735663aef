using System.Collections.Generic;
using System.Windows.Media;
using EvroLor.Common;
using EvroLor.Utils;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Common
{
    /// <summary>
    /// What a row of the calendar grid stands for.
    /// </summary>
    public enum LeftHeaderTyp
    {
        Abteilung,
        DateList,
        Mitarbeiter
    }

    /// <summary>
    /// The left header of a row of the calendar grid: a unit, a date list (date bar) of a unit,
    /// or an employee. ContextId is the unit's, the date list's or the employee's id; No is the
    /// row's key in the grid's data cache, kept when the rows are rebuilt.
    /// </summary>
    public class FlexGrid_LeftHeader
    {
        public LeftHeaderTyp RowTyp { get; }

        public long ContextId { get; }

        public int No { get; set; }

        /// <summary>
        /// The unit the row belongs to: the unit of an employee or a date list, the parent unit
        /// of a unit (null for the root).
        /// </summary>
        public int? UnitParentId { get; set; }

        public string Name { get; set; }

        public string PersonalNumber { get; }

        public Color Background { get; set; }

        public Color ForeColor { get; set; }

        public Datelist DList { get; set; }

        public bool IsAlias { get; set; }

        /// <summary>
        /// An employee hidden from the app (not AppVisible).
        /// </summary>
        public bool IsAusgeblendet { get; set; }

        public bool IsShowPerSnumber { get; set; }

        public bool LoggedUserIsLeaderOrAssistent { get; set; }

        /// <summary>
        /// The employee's user-defined properties, used by the property filters of the grid.
        /// </summary>
        public List<EvroLor.Utils.Property.Property> ListProperty { get; }

        public FlexGrid_LeftHeader(OrgUnitVM unit, bool isFullOrgUnitPath)
        {
            RowTyp = LeftHeaderTyp.Abteilung;
            ContextId = unit.UnitID;
            UnitParentId = unit.Parent != null ? unit.Parent.UnitID : (int?)null;
            Name = unit.GetOrganisationName(isFullOrgUnitPath);
            Background = unit.Background;
            ForeColor = unit.ForeColor;
        }

        public FlexGrid_LeftHeader(Datelist dList, int unitId)
        {
            RowTyp = LeftHeaderTyp.DateList;
            ContextId = dList.DateListID;
            UnitParentId = unitId;
            DList = dList;
            Name = dList.DateListName;
            Background = ColorUtil.ArgbToColor(dList.BackColor);
            ForeColor = ColorUtil.ArgbToColor(dList.ForeColor);
        }

        public FlexGrid_LeftHeader(Mitarbeiter mitarbeiter)
        {
            RowTyp = LeftHeaderTyp.Mitarbeiter;
            ContextId = (long)mitarbeiter.ID;
            UnitParentId = mitarbeiter.OrgUnit != null ? mitarbeiter.OrgUnit.ID : (int?)null;
            Name = mitarbeiter.FullName;
            PersonalNumber = mitarbeiter.PersonnelNumber;
            IsAlias = mitarbeiter.IsAlias;
            LoggedUserIsLeaderOrAssistent = mitarbeiter.LoggedUserIsLeadeOrAsistent;
            ListProperty = mitarbeiter.ListProperty ?? new List<EvroLor.Utils.Property.Property>();
        }

        public bool IsMitarbeiter()
        {
            return RowTyp == LeftHeaderTyp.Mitarbeiter;
        }

        public bool IsAbteilung()
        {
            return RowTyp == LeftHeaderTyp.Abteilung;
        }

        public bool IsDateList()
        {
            return RowTyp == LeftHeaderTyp.DateList;
        }
    }
}
