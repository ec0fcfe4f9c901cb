using System;
using System.Threading;
using System.Windows.Input;

namespace Gen2Core
{
    /// <summary>
    /// A command that calls the given action; CanExecuteChanged fires on RaiseCanExecuteChanged.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        EventHandler canExecuteChanged;
        SynchronizationContext subscriberContext;

        /// <summary>
        /// A bound control subscribes on its UI thread and may only be told there, while the
        /// runtime raises this from its worker threads: the change is posted to the thread that
        /// subscribed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { subscriberContext = SynchronizationContext.Current ?? subscriberContext; canExecuteChanged += value; }
            remove { canExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = canExecuteChanged;
            SynchronizationContext context = subscriberContext;
            if (handler != null)
            {
                if (context != null && context != SynchronizationContext.Current)
                    context.Post(state => handler(this, EventArgs.Empty), null);
                else
                    handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A command whose parameter is passed to the action as a T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
