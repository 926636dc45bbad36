/*
 * Holds two lists of material-object links, one normal and one baked. The parameterless
 * constructor starts both empty, while the other constructor keeps the lists it is given.
 */
using System.Collections.Generic;

namespace AdvancedMergerToolkit
{
    public class MergerSavedData
    {
        public List<MergerMaterialObjectsLink> materialsLink;
        public List<MergerMaterialObjectsLink> bakedMaterialsLink;

        public MergerSavedData()
        {
            materialsLink = new List<MergerMaterialObjectsLink>();
            bakedMaterialsLink = new List<MergerMaterialObjectsLink>();
        }

        public MergerSavedData(List<MergerMaterialObjectsLink> materialsLink, List<MergerMaterialObjectsLink> bakedMaterialsLink)
        {
            this.materialsLink = materialsLink;
            this.bakedMaterialsLink = bakedMaterialsLink;
        }

        /// <summary>
        /// Appends only the other object's materialsLink entries; bakedMaterialsLink is left
        /// unchanged.
        /// </summary>
        public void CombineMaterialsLink(MergerSavedData data)
        {
            materialsLink.AddRange(data.materialsLink);
        }
    }
}
