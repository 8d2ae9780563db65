/*
 * Turns an enum type into a list of name/value pairs, one per constant, by zipping Enum.GetNames
 * with Enum.GetValues by index. The two methods return the same list: one is an extension on Type
 * and the other is a plain static call. NameValue.ToString returns the name, so a list of them
 * displays names.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace _cyneVo
{
    // This extension will allow you to do things like this:
    // type.GetNameValue()
    // if type = typeof (Fruits)
    //   results are:
    //       Name       Value
    //       ------     -----
    //       Orange       1
    //       Apple        2
    //       Banana       3
    public static class EnumExtension
    {
        /// <summary>
        /// Same result as GetNameValue, but called as a plain static method instead of as an
        /// extension.
        /// </summary>
        public static List<NameValue> GetNameValue2(Type aType)
        {

            List<NameValue> results = new List<NameValue>();
            string[] names = Enum.GetNames(aType);
            Array values = Enum.GetValues(aType);

            for (int i = 0; i <= names.Count() - 1; i++)
            {
                results.Add(new NameValue { Name = names[i], Value = values.GetValue(i) });
            }
            return results;
        }

        /// <summary>
        /// Enum.GetNames throws ArgumentException when aType is not an enum type.
        /// </summary>
        public static List<NameValue> GetNameValue(this Type aType)
        {

            List<NameValue> results = new List<NameValue>();
            string[] names = Enum.GetNames(aType);
            Array values = Enum.GetValues(aType);

            // Index i pairs each name with its value because both framework calls return the
            // constants in the same order, sorted by underlying value. An enum with no constants
            // gives an empty list.
            for (int i = 0; i <= names.Count() - 1; i++)
            {
                results.Add(new NameValue { Name = names[i], Value = values.GetValue(i) });
            }
            return results;
        }

        

    }


    //---- Helper Class ----
    public class NameValue
    {
        public string Name { get; set; }
        /// <summary>
        /// Holds the boxed constant of the enum type itself, so its own ToString also gives the
        /// name.
        /// </summary>
        public object Value { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
