/*
 * Snapshots one public property of any object by reflection so later calls can tell whether it
 * changed. The constructor stores the property's current value or throws for an unknown name, and
 * IsTheSame rereads the property and compares.
 */
using System;
using System.Linq;
using System.Reflection;

namespace _cyneVo.FormUtils
{
    public class FHComponent
    {
        public FHComponent(object component, string valueFieldName = "Value")
        {
            ValueFieldName = valueFieldName;

            Component = component;
            PropertyInfo valueProperty =
                Component.GetType().GetProperties().FirstOrDefault(f => f.Name == ValueFieldName);
            if (valueProperty != null)
            {
                Value = valueProperty.GetValue(Component, null);
            }
            else
                throw new Exception("Invalid value field name: " + valueFieldName);
        }

        public object Component { get; set; }
        public object Value { get; set; }

        public string ValueFieldName { get; set; }

        public bool IsTheSame()
        {
            PropertyInfo valueProperty =
                Component.GetType().GetProperties().FirstOrDefault(f => f.Name == ValueFieldName);

            if (valueProperty != null)
            {
                // Static Equals treats two nulls as equal and compares boxed values by value, so a
                // stored 5 matches a freshly read 5.
                return Equals(Value, valueProperty.GetValue(Component, null));
            }

            else return false;
        }
    }
}
