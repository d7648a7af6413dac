// Stand-in for Mvvmicro's ViewModelBase (the package is not served here): property change notification.
using System.Collections.Generic;
using System.ComponentModel;

namespace Mvvmicro
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaiseProperty(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }

    public struct Assignment
    {
        public bool HasChanged { get; set; }
    }

    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Assigns the field and raises the property when the value differs.
        /// </summary>
        public static Assignment Set<T>(this ViewModelBase model, ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return new Assignment();
            field = value;
            model.RaiseProperty(name);
            return new Assignment { HasChanged = true };
        }
    }
}
