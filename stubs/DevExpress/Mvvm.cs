// Stand-in for DevExpress.Mvvm: BindableBase with expression-keyed property storage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        private static string NameOf<T>(Expression<Func<T>> expression) => ((MemberExpression)expression.Body).Member.Name;

        protected T GetProperty<T>(Expression<Func<T>> expression)
        {
            return values.TryGetValue(NameOf(expression), out var value) ? (T)value : default(T);
        }

        protected bool SetProperty<T>(Expression<Func<T>> expression, T value)
        {
            var name = NameOf(expression);
            if (values.TryGetValue(name, out var old) && EqualityComparer<T>.Default.Equals((T)old, value))
            {
                return false;
            }
            values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return true;
        }
    }
}
