/*
 * Creates Xamarin.Forms Command objects for the command factory interface. It has overloads for
 * parameterless actions, for actions taking an object and for typed actions through Command<T>.
 */
using System;
using System.Windows.Input;
using Telravio.Core.MVVM.Services;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class FormsCommandFactoryService : ICommandFactoryService
    {
        public ICommand Create(Action toExecute)
        {
            return new Command(toExecute);
        }

        public ICommand Create(Action<object> toExecute)
        {
            return new Command(toExecute);
        }

        public ICommand Create<T>(Action<T> toExecute)
        {
            return new Command<T>(toExecute);
        }
    }
}
