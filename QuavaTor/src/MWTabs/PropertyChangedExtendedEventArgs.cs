/*
 * Property change arguments that also carry the property's old and new value; both are set only
 * through the constructor.
 */
using System.ComponentModel;

namespace QuavaTor.MWTabs {

  public class PropertyChangedExtendedEventArgs<T> : PropertyChangedEventArgs {

    public virtual T OldValue { get; private set; }

    public virtual T NewValue { get; private set; }

    public PropertyChangedExtendedEventArgs(string propertyName, T oldValue, T newValue) : base(propertyName) {
      this.OldValue = oldValue;
      this.NewValue = newValue;
    }
  }
}
