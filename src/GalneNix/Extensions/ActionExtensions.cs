/*
 * Wraps two actions into one Xamarin.Forms command that runs the first and then the second,
 * skipping either one that is null.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Extensions
{
    public static class ActionExtensions
    {
        public static ICommand ToCombinedCommand(this Action action, Action toBeCombinedWith)
        {
            return new Command(() =>
            {
                action?.Invoke();
                toBeCombinedWith?.Invoke();
            });
        }
    }
}
