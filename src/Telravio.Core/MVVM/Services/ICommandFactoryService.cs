/*
 * Creates ICommand instances that wrap an action taking no parameter, an object parameter, or a
 * typed parameter.
 */
using System;
using System.Windows.Input;

namespace Telravio.Core.MVVM.Services
{
    public interface ICommandFactoryService
    {
        ICommand Create(Action toExecute);
        ICommand Create(Action<object> toExecute);
        ICommand Create<T>(Action<T> toExecute);
    }
}
