/*
 * A serializable entry describing which texture property names to read and how they are used.
 * IsValid rejects a null name list or any null or empty name and reports the problem on the object
 * passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    [Serializable]
    public class MergerMaterialTextureProperty
    {
        public List<string> propertyName;
        public ETexturePropertyType propertyType;
        public ETexturePropertyUsageType propertyUsageType;
        public ETexturePropertyColorParameter propertyColorParameter;

        public bool IsValid(UnityEngine.Object errorMessageObj, bool displayDialogue = true)
        {
            // A non-null but empty list passes, even though the message asks for at least one
            // property.
            if (propertyName == null)
            {
                MergerFunctions.DisplayErrorDialog(errorMessageObj, "Material Texture Settings", "Property list must have at least one property", "Ok", displayDialogue);
                return false;
            }
            else
            {
                foreach (var item in propertyName)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        MergerFunctions.DisplayErrorDialog(errorMessageObj, "Material Texture Settings", "all properties must have a name", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
