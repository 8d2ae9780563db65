/*
 * Raises PropertyChanged through a handler that the caller passes in, with the property name taken
 * from the calling member or from an expression.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace _cyneVo
{
    public static class INotifyPropertyChanged_Extensions
    {
        /// <summary>
        /// When this is called from a setter without a name, CallerMemberName fills property with
        /// that property's name, for example Name.
        /// </summary>
        public static void RaisePropertyChanged(this INotifyPropertyChanged sender, PropertyChangedEventHandler handler,
           [CallerMemberName] string property = "")
        {
            if (handler == null)
                return; // No subscribers, so nothing to do

            handler(sender, new PropertyChangedEventArgs(property));
        }

        public static void RaisePropertyChanged<T>(this INotifyPropertyChanged sender, PropertyChangedEventHandler handler,
            Expression<Func<T,  Object>> exp) where T : class
        {
            
            // The name comes from ReflectionHelpers.GetPropertyFullName and is then raised like
            // the first overload.
            RaisePropertyChanged(sender,handler,  ReflectionHelpers.GetPropertyFullName<T>(exp));

            
        }

        
    }
}
