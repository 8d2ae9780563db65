/*
 * Groups property snapshots and reports whether any of them changed since it was added.
 */
using System.Collections.Generic;

namespace _cyneVo.FormUtils
{
    public class FormFieldsHistory
    {
        public List<FHComponent> FhComponents { get; set; } = new List<FHComponent>();

        public void AddNewComponent(object component, string valueFieldName = "Value")
        {
            FhComponents.Add(new FHComponent(component, valueFieldName));
        }

        public bool IsChanged()
        {
            bool isTheSame = true;

            // The &= operator does not short-circuit, so every component is checked, and an empty
            // list reports no change.
            foreach (var fhComponent in FhComponents)
                isTheSame &= fhComponent.IsTheSame();

            return !isTheSame;
        }

        public void Clear()
        {
            FhComponents.Clear();
        }

    }
}
