/*
 * Adapts a parameterless Action into an always-enabled ICommand that a control can bind to.
 */
namespace synoVio.Utils
{
    using System;
    using System.Windows.Input;

    public class eDelegateCommand : ICommand
    {
        private readonly Action action;

        public eDelegateCommand(Action _action)
        {
            this.action = _action;
        }

        public void Execute(object _parameter)
        {
            // Ignores the command parameter; a null action fails here rather than in the
            // constructor.
            this.action.Invoke();
        }

        public bool CanExecute(object _parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
