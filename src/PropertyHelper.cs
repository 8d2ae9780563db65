/*
 * Reads a property name from a lambda and copies public property values between objects, matching
 * them by name through reflection. When a single property fails to copy, its message is written to
 * the console and the copy goes on with the next property.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace _cyneVo
{
    public static class PropertyHelper
    {
        /// <summary>
        /// Works only when the body is directly a property access: p =&gt; p.Name gives "Name",
        /// while a field, or a value-type property boxed to object, throws ArgumentException.
        /// </summary>
        public static string PropertyName<T, U>(Expression<Func<T, U>> expression)
        {
            MemberExpression body = expression.Body as MemberExpression;
            if (body != null && body.Member is PropertyInfo)
                return body.Member.Name;
            else
                throw new ArgumentException("Expression is not a Property", "expression");
        }

        /// <summary>
        /// Builds a new D and copies each public property of src's runtime type into the property
        /// of D with the same name, skipping names D lacks. A null src throws before anything is
        /// copied.
        /// </summary>
        public static D CopyProperties<T, D>(this T src) where D : new()
        {

            D result = new D();
            foreach (var prop in src.GetType().GetProperties())
            {
                try
                {
                    var target = result.GetType().GetProperty(prop.Name);
                    if (target != null)
                        target.SetValue(result, prop.GetValue(src, null), null);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the names of all visited src properties, one per line, whether or not they were
        /// copied.
        /// </summary>
        public static string CopyPropertiesTo<T>(this T src, T dest, bool CopyClasses = false)
        {
            StringBuilder bld = new StringBuilder();

            foreach (var prop in src.GetType().GetProperties())
            {
                try
                {
                    bld.AppendLine(prop.Name);

                    var target = dest.GetType().GetProperty(prop.Name);
                    // Without CopyClasses, only properties whose type is not a class are copied.
                    // String is a class, so strings are skipped too, and only value types such as
                    // int or DateTime are copied.
                    if (CopyClasses || !target.PropertyType.IsClass)
                        target.SetValue(dest, prop.GetValue(src, null), null);
                }
                catch (Exception ex) {
                    Console.WriteLine(ex.Message); 
                }

            }

            return bld.ToString();
           
        }

        public static string CopyPropertiesTo<T, D>(this T src, D dest, bool CopyClasses = false)
        {
            StringBuilder log = new StringBuilder();

            foreach (var prop in src.GetType().GetProperties())
            {
                try
                {
                    log.AppendLine(prop.Name);

                    var target = dest.GetType().GetProperty(prop.Name);
                    // The null check lets src and dest be of different types and skips names that
                    // dest lacks.
                    if (target != null && (CopyClasses || !target.PropertyType.IsClass))
                        target.SetValue(dest, prop.GetValue(src, null), null);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

            }

            return  log.ToString();
        }
    }
}
