using PlayDesignerData.COLOR;
using System.Collections.Generic;
using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Represents a list of accumulated pairs for face and color
    /// </summary>
    public class ColorPairList : List<ColorPairSetting>, ICloneable
    {
        /// <summary>
        /// String containing name of material scheme by which this list is typed.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Clone the list and its contained members
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Each setting is copied into a new object, so later changes to a clone's setting
            // names, prefixes or materials do not reach this list.
            ColorPairList cpl = new ColorPairList();
            cpl.Name = this.Name;
            foreach (ColorPairSetting cp in this)
            {
                ColorPairSetting cps = new ColorPairSetting();
                cps.Name = cp.Name;
                cps.FaceName = cp.FaceName;
                cps.FaceMaterial = cp.FaceMaterial;
                cps.FacePrefix = cp.FacePrefix;
                cps.CoreName = cp.CoreName;
                cps.CoreMaterial = cp.CoreMaterial;
                cps.CorePrefix = cp.CorePrefix;
                // FaceCoreList is assigned by reference, so the clone and the source share the
                // same pair collection, and editing pairs through one shows in the other.
                cps.FaceCoreList = cp.FaceCoreList;
                cpl.Add(cps);
            }
            return cpl;
        }
        /// <summary>
        /// Asks if List contains first 3 chars of Code in FacePrefix
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public bool HasColorPairFacePrefix(string prefix)
        {
            // Compares the whole prefix with an exact, case-sensitive match; no truncation to
            // three characters happens here.
            foreach (ColorPairSetting cps in this)
            {
                if (cps.FacePrefix == prefix)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// CCreates a list of item name keys presented in the color pair table
        /// </summary>
        /// <returns></returns>
        public List<string> CoreNamesList()
        {
            // Keeps order and duplicates, so one entry is returned per setting even when several
            // settings share a core name.
            List<string> cpCoreNamesList = new List<string>();
            foreach (ColorPairSetting cps in this)
                cpCoreNamesList.Add(cps.CoreName);
            return cpCoreNamesList;
        }

        /// <summary>
        /// Returns a list of colors that match paird with a passed in face color by the core color category
        /// </summary>
        /// <param name="key"></param>
        /// <param name="coreName"></param>
        /// <returns></returns>
        public List<string> GetCoreColorNamebyFace(string key, string coreName)
        {
            // Every setting with a matching core name is searched and every matching pair is
            // added, so duplicates can appear; no match gives an empty list, never null.
            List<string> lst = new List<string>();
            foreach (ColorPairSetting item in this)
            {
                if (item.CoreName == coreName)
                {
                    foreach (PairColors pc in item.FaceCoreList)
                    {
                        if (pc.Face == key)
                        {
                            lst.Add(pc.Core);
                        }
                    }
                }
            }
            return lst;
        }


        /// <summary>
        /// Verifies existence of a face color in the pair list
        /// </summary>
        /// <param name="facePrefix"></param>
        /// <param name="faceColorName"></param>
        /// <returns></returns>
        public bool FilteredFaceColorList(string facePrefix, string faceColorName)
        {

            // Returns true on the first face match under any setting with this prefix; it does not
            // build or return a filtered list.
            foreach (ColorPairSetting cps in this)
            {
                if (cps.FacePrefix == facePrefix)
                {

                    foreach (PairColors pc in cps.FaceCoreList)
                    {
                        if (pc.Face == faceColorName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns Core Name given a FacePrefix
        /// </summary>
        /// <param name="facePrefix"></param>
        /// <returns></returns>
        public string LookupCoreNameFromFacePrefix(string facePrefix)
        {
            // Only the first setting with the prefix counts; a miss returns an empty string, not
            // null, so callers cannot tell it apart from a stored empty name.
            foreach (ColorPairSetting cps in this)
            {
                if (cps.FacePrefix == facePrefix)
                {
                    return cps.CoreName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Core Prefix given a FacePrefix
        /// </summary>
        /// <param name="facePrefix"></param>
        /// <returns></returns>
        public string LookupCorePrefixFromFacePrefix(string facePrefix)
        {
            // Uses the same first-match and empty-string-on-miss rule as the core name lookup.
            foreach (ColorPairSetting cps in this)
            {
                if (cps.FacePrefix == facePrefix)
                {
                    return cps.CorePrefix;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns Core Material given a FacePrefix
        /// </summary>
        /// <param name="facePrefix"></param>
        /// <returns></returns>
        public string LookupCoreMaterialFromFacePrefix(string facePrefix)
        {
            // Uses the same first-match and empty-string-on-miss rule as the core name lookup.
            foreach (ColorPairSetting cps in this)
            {
                if (cps.FacePrefix == facePrefix)
                {
                    return cps.CoreMaterial;
                }
            }
            return string.Empty;
        }

  
    }
}
