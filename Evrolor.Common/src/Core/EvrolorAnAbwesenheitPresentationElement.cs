namespace Evrolor.Common.Core
{
    /// <summary>
    /// A column the attendance/absence report can show: a standard attribute of the employee, a
    /// custom attribute or an attendance/absence type. Type is the .NET type name of its values;
    /// That points at the element that describes the column.
    /// </summary>
    public class EvrolorAnAbwesenheitPresentationElement
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public object InnerObject { get; set; }

        public string Type { get; set; }

        public bool IsSelected { get; set; }

        public bool IsStandardAttribute { get; set; }

        public bool IsCustomAttribute { get; set; }

        public bool IsAnwAbwType { get; set; }

        public EvrolorAnAbwesenheitPresentationElement That { get; set; }
    }
}
