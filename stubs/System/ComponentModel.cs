// Stand-in for the terminal's System.ComponentModel.BindableBase2: a property-changed base with SetProperty helpers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.ComponentModel
{
    public abstract class BindableBase2 : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>值改变时赋值并通知；未变时返回 false</summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, null, propertyName);
        }

        /// <summary>值改变时赋值、执行 changedCallback 并通知；未变时返回 false</summary>
        protected bool SetProperty<T>(ref T storage, T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            changedCallback?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
