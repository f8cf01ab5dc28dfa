/*
 * Registers two service pairs with the given locator in one RegisterMultiple call. Each dictionary
 * entry maps an implementation type (the key) to the interface it serves (the value).
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Telravio.Core.Notifications;

namespace Telravio.Core
{
    public static class Bootstrapper
    {
        #region Public methods

        public static void Init(ILocator locator)
        {
            locator.RegisterMultiple(new Dictionary<Type, Type>
            {
                {typeof (ResolveViewForViewModelService), typeof (IResolveViewForViewModelService)},
                {typeof (XamarinNotificationService), typeof (INotificationService)}
            });
        }

        #endregion
    }
}
