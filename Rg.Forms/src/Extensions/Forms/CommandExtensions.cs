using System.Windows.Input;

namespace Rg.Forms.Extensions.Forms
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Executes the command only when it can execute with this parameter.
        /// </summary>
        public static void ExecuteIfCan(this ICommand command, object parameter)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
