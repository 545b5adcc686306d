/*
 * Builds part file names for R5, R35 and RV5 posts and fillers, and holds the settings and
 * extended user, pricing and permission records used alongside them. QuavivanComponents exists as
 * two shared objects, Instance and Remote, and each has its own post and filler tables. The filler
 * lookups read those tables, so the tables must be filled before a filler name or height is asked
 * for. Each post method turns a height and mounting choice into a name shaped
 * S-10<height>-<system>-0-<child height>-<total>, adding -SM for surface mount and _NoCap for some
 * canopy families. Two overloads also write the mounting choice back onto the component passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PlayDesignerData;
using SQLTables;
using MySql.Data.MySqlClient;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Holds the post and filler tables and derives part file names from heights, system types and
    /// mounting types.
    /// </summary>
    public class QuavivanComponents
    {
        /// <summary>
        /// Instance and Remote are separate objects, so tables filled through one are not seen
        /// through the other.
        /// </summary>
        private static readonly QuavivanComponents _Instance = new QuavivanComponents(); //singleton instantiation
        private static readonly QuavivanComponents _Remote = new QuavivanComponents(); //singleton instantiation

        private Dictionary<string, int> _r5Posts = new Dictionary<string, int>();
        public Dictionary<string, int> R5Posts
        {
            get { return _r5Posts; }
            set {  _r5Posts = value; }
        }

        private Dictionary<string, int> _r35Posts = new Dictionary<string, int>();
        public Dictionary<string, int> R35Posts
        {
            get { return _r35Posts; }
            set { _r35Posts = value; }
        }
    
        private Dictionary<string, int> _rvPosts = new Dictionary<string, int>();
        public Dictionary<string, int> RVPosts
        {
            get { return _rvPosts; }
            set { _rvPosts = value; }
        }

        /// <summary>
        /// Keys are filler file names: GetFillerFileName returns a key of this table and
        /// GetFillerHeight indexes it by that name. The setter replaces the whole table, so
        /// references taken earlier keep the old one.
        /// </summary>
        private Dictionary<string, FillerInformation> _r5Fillers = new Dictionary<string, FillerInformation>();
        public Dictionary<string, FillerInformation> R5Fillers
        {
            get { return _r5Fillers; }
            set { _r5Fillers = value; }
        }

        /// <summary>
        /// Same layout as R5Fillers, read for the R35 and RH3 sizes.
        /// </summary>
        private Dictionary<string, FillerInformation> _r35Fillers = new Dictionary<string, FillerInformation>();
        public Dictionary<string, FillerInformation> R35Fillers
        {
            get { return _r35Fillers; }
            set { _r35Fillers = value; }
        }
        
        /// <summary>
        /// Private, so the two static fields are the only instances.
        /// </summary>
        private QuavivanComponents()
        { }

        public static QuavivanComponents Instance
        {
            get { return _Instance; }
        }
        
        public static QuavivanComponents Remote
        {
            get { return _Remote; }
        }

        /// <summary>
        /// Takes the height in feet and the system and mount as text, compared upper-cased.
        /// SystemType must be non-null because it is upper-cased before the try. Inside the try any
        /// exception, such as a null MountingType, leaves the result empty. A mount other than
        /// IN_GROUND or SURFACE_MOUNT, or an unmatched system, also returns an empty string.
        /// </summary>
        public string GetPostFileName(string SystemType, double height, string MountingType)
        {
            List<string> phoenixPost = new List<string>() { "Shade Canopies - Revolution" };
            string filename = string.Empty;
            // For height 8, total is 96 inches.
            double total = height * 12; // full height
            double childHeight = 0;
            // RV5 deducts 42 inches and the other systems deduct 41, so height 8 gives 54 for RV5
            // and 55 for R5.
            if(SystemType.ToUpper() == "RV5")
            {
                childHeight = (height * 12) - 42; // deduct the top rail
            }
            else
            {
                childHeight = (height * 12) - 41; // deduct the top rail
            }
            
            try
            {
                if (MountingType.ToUpper() == "IN_GROUND")
                {
                    switch (SystemType.ToUpper())
                    {
                        case "R5":
                        case "RH5":
                            // The first field is the height in feet padded to two digits. R5 at
                            // height 8 gives S-1008-R5-0-055-096.
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000"); 
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000"); 
                            break;
                        case "RV5":
                            // RV5 puts the height in inches, not feet, in the first field, so
                            // height 8 gives S-10096-RV5-0-054-096.
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;

                    }
                }
                else if (MountingType.ToUpper() == "SURFACE_MOUNT")
                {
                    // Surface mount deducts 3 feet from the height and total, but childHeight
                    // keeps the value computed from the full height. R5 at height 8 therefore
                    // gives S-1005-R5-0-055-060-SM.
                    height = height - 3;
                    total = height * 12;
                    switch (SystemType.ToUpper())
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;

                    }
                }
            }
            catch { }
            return filename;
        }

        /// <summary>
        /// Reads the system and mount from the component instead of text arguments. IN_GROUND and
        /// NONE both take the in-ground names. Any mount other than these two or SURFACE_MOUNT
        /// returns empty. There is no try block, so a null SystemType or Family on the component
        /// throws to the caller.
        /// </summary>
        public string GetPostFileName(Component2D DependentComponent, double height, string agerange, string systemType)
        {
            List<string> phoenixPost = new List<string>() { "SHADE CANOPIES - REVOLUTION" };
            string filename = string.Empty;
            double total = height * 12; // full height
            double childHeight = 0;
            if(DependentComponent.SystemType.ToUpper() == "RV5")
            {
                childHeight = (height * 12) - 42 ; // deduct the top rail
            }
            else
            {
                childHeight = (height * 12) - 41 ; // deduct the top rail
            }

            if (DependentComponent.ActiveMount == ActiveMountEnum.IN_GROUND || DependentComponent.ActiveMount == ActiveMountEnum.NONE)
            {
                // Family is upper-cased before the compare, so matching the upper-case entry
                // ignores case. A family that matches takes the _NoCap name built from
                // DesignHeight instead of height.
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    string system = DependentComponent.SystemType.ToUpper();
                    // A component of system ALL takes the systemType argument. That argument is
                    // matched as given, without upper-casing, so it must already be upper case,
                    // such as R35.
                    if (DependentComponent.SystemType.ToUpper() == "ALL")
                        system = systemType;

                    switch (system)
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                    }
                }
                else
                {
                    // DesignHeight 54 gives S-10096-RV5-0-054-096_NoCap, with the design height
                    // plus 42 on both sides of the child height.
                    filename = "S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
                }
            }
            else if (DependentComponent.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
            {
                // This branch does not apply the ALL substitution. A component of system ALL, or
                // one in the matched family, therefore returns an empty name here.
                height = height - 3;
                total = height * 12;
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    switch (DependentComponent.SystemType.ToUpper())
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                    }
                }
            }
            return filename;
        }

        /// <summary>
        /// Works like the overload before it, but the mount comes from dt_mountingType. That
        /// argument is ignored when the component's FileName is listed in
        /// ComponentDataDictionary.Instance.InGroundPostRestricted. mountingType then stays NONE,
        /// which sends the call down the in-ground branch.
        /// </summary>
        public string GetPostFileName(Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType)
        {
            List<string> phoenixPost = new List<string> { "SHADE CANOPIES - REVOLUTION" };
            ActiveMountEnum mountingType = ActiveMountEnum.NONE;
            if (!ComponentDataDictionary.Instance.InGroundPostRestricted.Contains(DependentComponent.FileName))
                mountingType = dt_mountingType;
            string filename = string.Empty;
            double total = height * 12; // full height
            double childHeight = 0;
            if (DependentComponent.SystemType.ToUpper() == "RV5")
            {
                childHeight = (height * 12) - 42; // deduct the top rail
            }
            else
            {
                childHeight = (height * 12) - 41; // deduct the top rail
            }

            // if the component is a post, then use the active mounting type
            if (DependentComponent.Family.Contains("Posts"))
            {
                // Writes the mount onto the caller's component, so the change lasts after this
                // call. The Contains check is case-sensitive, so a family written as POSTS is left
                // as it was.
                DependentComponent.ActiveMount = dt_mountingType;
            }

            // A listed file passed SURFACE_MOUNT keeps mountingType NONE and gets an in-ground
            // name. An unlisted component passed SURFACE_MOUNT while its ActiveMount is IN_GROUND
            // fails all three tests and falls to surface mount. So does a non-Posts component set
            // to SURFACE_MOUNT that is passed IN_GROUND.
            if ((mountingType == ActiveMountEnum.IN_GROUND && DependentComponent.ActiveMount == ActiveMountEnum.IN_GROUND) || DependentComponent.ActiveMount == ActiveMountEnum.NONE || mountingType == ActiveMountEnum.NONE)
            {
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    string system = DependentComponent.SystemType.ToUpper();
                    if (DependentComponent.SystemType.ToUpper() == "ALL")
                        system = systemType;

                    switch (system)
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                    }
                }
                else
                {
                    filename = "S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
                }

            }
            else if (mountingType == ActiveMountEnum.SURFACE_MOUNT || DependentComponent.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
            {
                // Same 3-foot deduction as the other overloads. This branch reads SystemType
                // directly, so ALL gives an empty name here.
                height = height - 3;
                total = height * 12;
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    switch (DependentComponent.SystemType.ToUpper())
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                    }
                }
            }
            return filename;
        }

        /// <summary>
        /// IG forces the in-ground names only when it equals In_Ground exactly, with that case. Any
        /// other value, including null, leaves the choice to ActiveMount after the Posts overwrite
        /// below.
        /// </summary>
        public string GetPostFileName(Component2D DependentComponent, double height, string agerange, string systemType, ActiveMountEnum dt_mountingType, string IG)
        {
            List<string> phoenixPost = new List<string>() { "SHADE CANOPIES - REVOLUTION" };
            string filename = string.Empty;
            double total = height * 12; // full height
            double childHeight = 0;
            if (DependentComponent.SystemType.ToUpper() == "RV5")
            {
                childHeight = (height * 12) - 42; // deduct the top rail
            }
            else
            {
                childHeight = (height * 12) - 41; // deduct the top rail
            }

            // if the component is a post, then use the active mounting type
            if (DependentComponent.Family.Contains("Posts"))
            {
                // As in the overload before, the component keeps this mount after the call
                // returns.
                DependentComponent.ActiveMount = dt_mountingType;
            }

            bool INGROUND = false;
            if (IG != null && IG == "In_Ground")
                INGROUND = true;

            // IG is tested first, so a component set to SURFACE_MOUNT still gets an in-ground name
            // when IG is In_Ground.
            if (INGROUND || DependentComponent.ActiveMount == ActiveMountEnum.IN_GROUND || DependentComponent.ActiveMount == ActiveMountEnum.NONE)
            {
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    string system = DependentComponent.SystemType.ToUpper();
                    if (DependentComponent.SystemType.ToUpper() == "ALL")
                        system = systemType;

                    switch (system)
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000");
                            break;
                    }
                }
                else
                {
                    filename = "S-10" + (DependentComponent.DesignHeight + 42).ToString("000") + "-RV5-0-" + DependentComponent.DesignHeight.ToString("000") + "-" + (DependentComponent.DesignHeight + 42).ToString("000") + "_NoCap";
                }
            }
            else if (DependentComponent.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
            {
                height = height - 3;
                total = height * 12;
                if (!phoenixPost.Contains(DependentComponent.Family.ToUpper()))
                {
                    switch (DependentComponent.SystemType.ToUpper())
                    {
                        case "R5":
                        case "RH5":
                            filename = "S-10" + height.ToString("00") + "-R5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "R35":
                        case "RH3":
                            filename = "S-10" + height.ToString("00") + "-R35-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                        case "RV5":
                            filename = "S-10" + (height * 12).ToString("000") + "-RV5-0-" + childHeight.ToString("000") + "-" + total.ToString("000") + "-SM";
                            break;
                    }
                }
            }
            return filename;
        }
        /// <summary>
        /// Builds an RV5 post name from a height in inches derived from the component, not from a
        /// height in feet. mountingtype is compared upper-cased. Any value other than IN_GROUND or
        /// SURFACE_MOUNT, or an exception inside the try, returns an empty string. The height is
        /// worked out before the try, so a null Family, or a null post when DesignHeight is 0,
        /// throws to the caller.
        /// </summary>
        public string GetRVPostFileName(Component2D DependentComponent, PostInformation post, string mountingtype)
        {
            // Set to true to echo each built name to the console.
            bool debug = false;
            
            string filename = string.Empty;

            double height = 0;
            if (DependentComponent.DesignHeight == 0)
            {
                // With no design height the post starts at 90 inches plus its own offset, so an
                // offset of 6 gives 96.
                height = 90 + post.HeightOffset;
            }
            else if (DependentComponent.Family.ToUpper().Contains("ROOFS") || DependentComponent.Family.ToUpper().Contains("CANOPIES") || DependentComponent.Family.ToUpper().Contains("TOPPER"))
            {
                // TOPPER families also take DesignHeight unchanged here. Only CANOPIES and ROOFS
                // choose the _NoCap names below, so a topper gets the capped format with this
                // height.
                height = DependentComponent.DesignHeight;
            }
            else
            {
                // get the post height offset
                double delta = 0; 
                // Finds the post by PostID in the component's own list, so the offset comes from
                // that list, not from the post argument. When several entries match, the last one
                // wins; when none match, the offset stays 0.
                foreach (PostInformation p in DependentComponent.RVPostLocations)
                {
                    if (p.PostID == post.PostID)
                    {
                        delta = p.HeightOffset;
                    }
                }
                // With Increment 15, design heights divisible by 6 add 48 and the others add 51.
                // DesignHeight 60 gives 108, and DesignHeight 45 gives 96.
                if (DependentComponent.Increment == 15)
                {
                    if (DependentComponent.DesignHeight % 6 == 0)
                        height = DependentComponent.DesignHeight + 48 + delta;
                    else
                        height = DependentComponent.DesignHeight + 51 + delta;
                }
                else
                    height = DependentComponent.DesignHeight + 48 + delta;
            }

            try
            {
                if (mountingtype.ToUpper() == "IN_GROUND")
                {
                    if ((!DependentComponent.Family.ToUpper().Contains("CANOPIES")) && (!DependentComponent.Family.ToUpper().Contains("ROOFS")))
                    {
                        // The full height opens and closes the name, with height minus 42 in the
                        // middle, so 108 gives S-10108-RV5-0-066-108.
                        filename = string.Format("S-10{0}-RV5-0-{1}-{0}", height.ToString("000"), (height - 42).ToString("000"));
                        if (debug) Console.WriteLine("Revolution post filename: " + filename);
                    }
                    else
                    {
                        // Canopy and roof posts treat height as the child height and add 42 for
                        // the outer fields, so 54 gives S-10096-RV5-0-054-096_NoCap.
                        filename = string.Format("S-10{0}-RV5-0-{1}-{0}_NoCap", (height + 42).ToString("000"), height.ToString("000"));
                        if (debug) Console.WriteLine("Revolution post filename: " + filename);
                    }
                }
                else if (mountingtype.ToUpper() == "SURFACE_MOUNT")
                {
                    if ((!DependentComponent.Family.ToUpper().Contains("CANOPIES")) && (!DependentComponent.Family.ToUpper().Contains("ROOFS")))
                    {
                        // Height 108 gives S-10072-RV5-0-066-072-SM.
                        filename = string.Format("S-10{0}-RV5-0-{1}-{0}-SM", (height - 36).ToString("000"), (height - 42).ToString("000")); // always -36 because the quoting computer thinks we are using in-ground post
                        if (debug) Console.WriteLine("Revolution (SM) post filename: " + filename);
                    }
                    else
                    {
                        // Same numbers as the in-ground canopy name, with -SM after _NoCap and no
                        // height deduction.
                        filename = string.Format("S-10{0}-RV5-0-{1}-{0}_NoCap-SM", (height + 42).ToString("000"), height.ToString("000"));
                        if (debug) Console.WriteLine("Revolution post filename: " + filename);
                    }
                }
            }
            catch { }
            return filename;
        }
        /// <summary>
        /// Returns the key of the filler whose Height and LongLength both match. With no match,
        /// FirstOrDefault yields a default pair whose Key is null, and the ?? turns it into an
        /// empty string. With several matches, the first in the dictionary's enumeration order
        /// wins. RV5, unknown sizes and a null postSize, which throws inside the try, all return
        /// empty.
        /// </summary>
        public string GetFillerFileName(string postSize, int height, bool longLength)
        {
            string filename = string.Empty;
            var fillerDic = R5Fillers;

            try
            {
                switch (postSize.ToUpper())
                {
                    case "R5":
                    case "RH5":
                        filename = R5Fillers.Where(filler => filler.Value.Height == height && filler.Value.LongLength == longLength).FirstOrDefault().Key ?? string.Empty;
                        break;
                    case "R35":
                    case "RH3":
                        filename = R35Fillers.Where(filler => filler.Value.Height == height && filler.Value.LongLength == longLength).FirstOrDefault().Key ?? string.Empty;
                        break;
                    case "RV5":
                        break;
                }
            }
            catch { }

            return filename;
        }
        /// <summary>
        /// Decides by suffix alone, case-sensitively, and returns only R5, R35 or empty. A name
        /// ending in R35 ends in 35, not R5, so the two suffixes are not confused.
        /// </summary>
        public string GetSystemTypeFromFillerName(string filler)
        {
            if (filler == null)
                return string.Empty;
            else if (filler.EndsWith("R5"))
                return "R5";
            else if (filler.EndsWith("R35"))
                return "R35";
            else
                return string.Empty;
        }
        /// <summary>
        /// Returns 0 for an empty or null name and for names ending in neither R5 nor R35. Because
        /// the suffix check gives only R5 or R35, only those two cases read a table. A name with
        /// either suffix that is missing from its table throws KeyNotFoundException, since there is
        /// no try.
        /// </summary>
        public double GetFillerHeight(string fileName)
        {
            double height = 0;
            if (fileName == string.Empty) return 0;

            switch (GetSystemTypeFromFillerName(fileName))
            {
                case "R5":
                case "RH5":
                    height = R5Fillers[fileName].Height;
                    break;
                case "R35":
                case "RH3":
                    height = R35Fillers[fileName].Height;
                    break;
                case "RV5":
                    break;                
            }
            return height;
        }
    }

    /// <summary>
    /// Holds company details, quote text, connection settings and the designer identity. Most
    /// values live in static fields behind instance properties, so all instances share them and a
    /// change through one is seen by all. AppDataPath and ShowDistributorCost are kept per
    /// instance.
    /// </summary>
    public class QuavivanInternalSettings
    {
        private static string _CompanyName = "Sample Play Company";
        private static string _CompanyDescription = "A division of Example Holdings, Inc.";
        private static string _Address = "100 Example Street";
        private static string _City = "Sampleton";
        private static string _State = "ST";
        private static string _ZipCode = "00000";
        private static string _CityStateZip = string.Empty;
        private static string _PhoneNumber = "(555) 555-0100";
        private static string _FaxNumber = "(555) 555-0101";
        /// <summary>
        /// The four quote notes are joined with a newline passed in as the format argument.
        /// </summary>
        private static string _QuoteNotes = string.Format("* All orders must be accompanied by a purchase order and a locked PlayDesigner GALREDOR file.{0}* This price quotation is valid for 30 days from the quote date.{0}* Prices may not include shipping, installation, safety surfacing or applicable taxes.{0}* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.", "\n");
        private static string _QuoteImportant = "IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. EXAMPLE HOLDINGS, INC. IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.";

        //New Database information
        private static string _DatabaseName = "quavivan";
        private static string _ServerIP = "192.168.168.252";
        private static string _UserID = "DB_USER_PLACEHOLDER";
        private static string _Password = "DB_PASSWORD_PLACEHOLDER";

        //Designer and Database User
        private static string _Designer = "Sample Designer";
        /// <summary>
        /// Generated once when the static fields are initialized, so every instance reports the
        /// same DesignerID until it is set.
        /// </summary>
        private static Guid _DesignerID = System.Guid.NewGuid();
        
        //General Paths
        private string _AppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        //Used to determine if distributor cost is tallied, displayed, and exported
        private bool _ShowDistributorCost = true;

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        public string CompanyDescription
        {
            get { return _CompanyDescription; }
            set { _CompanyDescription = value; }
        }

        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        public string ZipCode
        {
            get { return _ZipCode; }
            set { _ZipCode = value; }
        }

        /// <summary>
        /// The getter builds the text from City, State and ZipCode on each read instead of
        /// returning a stored value.
        /// </summary>
        public string CityStateZip
        {
            get { return _City + ", " + _State + " " + _ZipCode; }
            set { _CityStateZip = value; }
        }

        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }

        public string PhoneNumberText
        {
            // Reading adds the Tel: prefix, but setting writes the raw phone number. Assign a
            // number without the prefix, or the next read would show it twice.
            get { return "Tel: " + _PhoneNumber; }
            set { _PhoneNumber = value; }
        }

        public string FaxNumber
        {
            get { return _FaxNumber; }
            set { _FaxNumber = value; }
        }

        public string FaxNumberText
        {
            // Like PhoneNumberText: the setter writes the raw fax number, which the getter then
            // prefixes with Fax:.
            get { return "Fax: " + _FaxNumber; }
            set { _FaxNumber = value; }
        }

        /// <summary>
        /// Defaults to the current user's local application data folder, read when the instance is
        /// created.
        /// </summary>
        public string AppDataPath
        {
            get { return _AppDataPath; }
            set { _AppDataPath = value; }
        }

        public bool ShowDistributorCost
        {
            get { return _ShowDistributorCost; }
            set { _ShowDistributorCost = value; }
        }
        
        public string QuoteNotes
        {
            get { return _QuoteNotes; }
            set { _QuoteNotes = value; }
        }

        public string QuoteImportant
        {
            get { return _QuoteImportant; }
            set { _QuoteImportant = value; }
        }

        public string DatabaseName
        {
            get { return _DatabaseName; }
            set { _DatabaseName = value; }
        }

        /// <summary>
        /// The MySQL server that MySQL_NS1 connects to: the setting PURCHASEMANAGER_MYSQL_SERVER, else this
        /// machine. The fixed address in _ServerIP is not called.
        /// </summary>
        public string ServerIP
        {
            get { return Environment.GetEnvironmentVariable("PURCHASEMANAGER_MYSQL_SERVER") ?? "127.0.0.1"; }
            set { _ServerIP = value; }
        }

        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        public string Designer
        {
            get { return _Designer; }
            set { _Designer = value; }
        }

        public Guid DesignerID
        {
            get { return _DesignerID; }
            set { _DesignerID = value; }
        }
    }

    /// <summary>
    /// Adds version, contact and flag fields to PlayDesignerUser. The two versions default to
    /// Unknown and the rest to empty or false until set.
    /// </summary>
    public class PlayDesignerUserExt : PlayDesignerUser
    {
        private string _PMVersion = "Unknown";
        private string _PLVersion = "Unknown";
        private string _DevUser = string.Empty;
        private string _ContactID = string.Empty;
        private bool _KCDDWG = false;

        public string PMVersion
        {
            get { return _PMVersion; }
            set { _PMVersion = value; }
        }

        public string PLVersion
        {
            get { return _PLVersion; }
            set { _PLVersion = value; }
        }

        public string DevUser
        {
            get { return _DevUser; }
            set { _DevUser = value; }
        }

        public string ContactID
        {
            get { return _ContactID; }
            set { _ContactID = value; }
        }

        public bool KCDDWG
        {
            get { return _KCDDWG; }
            set { _KCDDWG = value; }
        }
    }

    /// <summary>
    /// Adds fields to PlayDesignerPricing. Dates and heights are kept as text, with FallHeight
    /// defaulting to 0 and the other text fields empty.
    /// </summary>
    public class PlayDesignerPricingExt : PlayDesignerPricing
    {
        private bool _EngFlag = false;
        private int _MinLeadTime = 0;
        private double _Surcharge = 0;
        private string _ChildCap = string.Empty;
        private string _FallHeight = "0";
        private string _FallHeightAdj = string.Empty;
        private string _ElevHeight = string.Empty;
        private string _StartDate = string.Empty;
        private string _EndDate = string.Empty;

        public bool EngFlag
        {
            get { return _EngFlag; }
            set { _EngFlag = value; }
        }

        public int MinLeadTime
        {
            get { return _MinLeadTime; }
            set { _MinLeadTime = value; }
        }

        public double Surcharge
        {
            get { return _Surcharge; }
            set { _Surcharge = value; }
        }

        public string ChildCap
        {
            get { return _ChildCap; }
            set { _ChildCap = value; }
        }

        public string FallHeight
        {
            get { return _FallHeight; }
            set { _FallHeight = value; }
        }

        public string FallHeightAdj
        {
            get { return _FallHeightAdj; }
            set { _FallHeightAdj = value; }
        }

        public string ElevHeight
        {
            get { return _ElevHeight; }
            set { _ElevHeight = value; }
        }

        public string StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; }
        }

        public string EndDate
        {
            get { return _EndDate; }
            set { _EndDate = value; }
        }
    }

    /// <summary>
    /// Both added permissions are ints that default to 0, not bools.
    /// </summary>
    public class PlayDesignerPermissionsExt : PlayDesignerPermissions
    {
        private int _CanModifyDeliveryAddress = 0;
        private int _CanModifyInstallAddress = 0;

        public int CanModifyDeliveryAddress
        {
            get { return _CanModifyDeliveryAddress; }
            set { _CanModifyDeliveryAddress = value; }
        }

        public int CanModifyInstallAddress
        {
            get { return _CanModifyInstallAddress; }
            set { _CanModifyInstallAddress = value; }
        }
    }
}
