using System.Collections.ObjectModel;

namespace EvroLor.Utils
{
    /// <summary>
    /// A date list as the holiday editor's tree shows it.
    /// </summary>
    public class DatelistVM : Datelist
    {
        public DatelistVM ParentVM { get; set; }

        public ObservableCollection<DatelistVM> ChildrenVM { get; } = new ObservableCollection<DatelistVM>();

        public ObservableCollection<CalendarDateVM> DatesVM { get; } = new ObservableCollection<CalendarDateVM>();

        public bool isRootNode { get; set; }

        public bool isSomethingChanged { get; set; }

        /// <summary>
        /// The holidays of this list and of the lists above it.
        /// </summary>
        public System.Collections.Generic.List<CalendarDateVM> GetAllDatesVM()
        {
            System.Collections.Generic.List<CalendarDateVM> all = new System.Collections.Generic.List<CalendarDateVM>();
            // The ParentVM chain must end with null. This list's dates come first, then each
            // parent's in turn.
            for (DatelistVM list = this; list != null; list = list.ParentVM)
            {
                all.AddRange(list.DatesVM);
            }
            return all;
        }

        public DatelistVM()
        {
        }

        public DatelistVM(int id, string name, DateListType type)
            : base(id, name, type)
        {
        }

        /// <summary>
        /// ParentVM, ChildrenVM and DatesVM start empty. This copies only the Datelist side of
        /// list.
        /// </summary>
        public DatelistVM(Datelist list)
            : base(list.DateListID, list.DateListName, list.DateListType)
        {
            Dates = list.Dates;
            Parent = list.Parent;
            Children = list.Children;
            UserList = list.UserList;
            Owner = list.Owner;
            BackColor = list.BackColor;
            ForeColor = list.ForeColor;
        }
    }
}
