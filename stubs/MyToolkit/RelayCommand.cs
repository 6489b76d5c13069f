// Stand-in for the RelayCommand classes of the MyToolkit package, which no registry here serves.
// They hold only the members that USBCreator calls.
using System;
using System.Windows.Input;

namespace MyToolkit.Command
{
    /// <summary>
    /// A command that runs its action on Execute.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute)
            : base(parameter => execute())
        {
        }
    }

    /// <summary>
    /// A command that runs its action on Execute with the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> mExecute;

        public RelayCommand(Action<T> execute)
        {
            mExecute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            mExecute((T)parameter);
        }
    }
}
