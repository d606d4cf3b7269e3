// Stand-in for DevExpress.Mvvm: BindableBase with expression-keyed property storage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        private static string NameOf<T>(Expression<Func<T>> expression) => ((MemberExpression)expression.Body).Member.Name;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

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

namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase : BindableBase
    {
        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
            {
                RaisePropertyChanged(name);
            }
        }
    }

    /// <summary>文档页的拥有者（宿主的文档管理）</summary>
    public interface IDocumentOwner
    {
    }

    /// <summary>宿主文档页的内容：标题与关闭通知</summary>
    public interface IDocumentContent
    {
        IDocumentOwner DocumentOwner { get; set; }

        object Title { get; }

        void OnClose(System.ComponentModel.CancelEventArgs e);

        void OnDestroy();
    }

    /// <summary>执行一个动作的命令</summary>
    public class DelegateCommand : System.Windows.Input.ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// CanExecute is always true and CanExecuteChanged is never raised in this stub, while
        /// DevExpress's DelegateCommand also takes a canExecute function, which this stub does not
        /// offer.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();

        public void Execute() => execute();
    }

    /// <summary>带参数的命令</summary>
    public class DelegateCommand<T> : System.Windows.Input.ICommand
    {
        private readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }

    /// <summary>按消息类型与令牌分发的信使</summary>
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        /// <summary>
        /// Handlers are held by strong references here, so a registered recipient stays alive and
        /// keeps receiving until Unregister is called, while DevExpress's Messenger holds weak
        /// references by default.
        /// </summary>
        private readonly List<Tuple<object, object, Delegate>> handlers = new List<Tuple<object, object, Delegate>>();

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (handlers)
            {
                handlers.Add(Tuple.Create(recipient, token, (Delegate)action));
            }
        }

        public void Unregister<TMessage>(object recipient, object token)
        {
            lock (handlers)
            {
                handlers.RemoveAll(x => x.Item1 == recipient && Equals(x.Item2, token) && x.Item3 is Action<TMessage>);
            }
        }

        public void Send<TMessage>(TMessage message, object token = null)
        {
            Action<TMessage>[] targets;
            lock (handlers)
            {
                targets = handlers.Where(x => Equals(x.Item2, token)).Select(x => x.Item3).OfType<Action<TMessage>>().ToArray();
            }
            foreach (var action in targets)
            {
                action(message);
            }
        }
    }
}

namespace DevExpress.Mvvm
{
    public static class MessengerExtensions
    {
        public static void Send<TMessage>(this Messenger messenger, TMessage message, object token) => messenger.Send(message, token);
    }
}
