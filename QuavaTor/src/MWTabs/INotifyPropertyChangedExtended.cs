/*
 * Generic change-notification contract whose event delivers PropertyChangedExtendedEventArgs of T
 * through the delegate declared below.
 */
using System;

namespace QuavaTor.MWTabs
{
    public interface INotifyPropertyChangedExtended<T>
    {
        event PropertyChangedExtendedEventHandler<T> PropertyChanged;
    }

    public delegate void PropertyChangedExtendedEventHandler<T>(Object sender, PropertyChangedExtendedEventArgs<T> e);
}
