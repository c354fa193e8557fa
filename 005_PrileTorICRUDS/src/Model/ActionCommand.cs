using System;
using System.Windows.Input;

namespace PrileTor.ICRUDS.Model
{
    /// <summary>
    /// A command that runs an action with the command parameter; it can always execute.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action<object> m_Action;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public ActionCommand(Action<object> action)
        {
            m_Action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_Action(parameter);
        }
    }
}
