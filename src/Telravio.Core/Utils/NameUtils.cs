/*
 * Returns the member name from a lambda whose body is a member access; for example, x => x.Title
 * gives "Title". Any other body shape throws InvalidCastException.
 */
using System;
using System.Linq.Expressions;

namespace Telravio.Core.Utils
{
    public class NameUtils
    {
        #region Public methods

        public static string PropertyName<T>(Expression<Func<T>> expression)
        {
            return (((MemberExpression) expression.Body).Member).Name;
        }

        public static string PropertyName<T, TProp>(Expression<Func<T, TProp>> expression)
        {
            return (((MemberExpression) expression.Body).Member).Name;
        }

        #endregion
    }
}
