/*
 * Holds the environment and suffix names used to build and take apart toolbar location strings.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    public static class ToolbarLocations
    {
        public const string Prod = "PROD";
        public const string Radianz = "RADIANZ";
        public const string PreProd = "PREPROD";
        public const string ProdCopy = "PRODCOPY";
        public const string Test1 = "TEST1";
        public const string AppTest = "APPTEST";
        public const string Sit = "SIT";
        public const string Uat = "UAT";
        public const string Qa = "QA";
        public const string ExtSuffix = "EXT";
        public const string IntSuffix = "INT";
        public const string UkSuffix = "UK";
        public const string UsSuffix = "US";
        public const string SgSuffix = "SG";
        public const string GslbSuffix = "GSLB";
        public const string AutoSuffix = "_AUTO";

        /// <summary>
        /// Replace removes every occurrence, not just a trailing one, EXT first and then INT; for
        /// example, "UATUKEXT" gives "UATUK". A null name throws NullReferenceException.
        /// </summary>
        public static string GetNameWithoutExtIntSuffix(string name)
        {
            return name.Replace(ExtSuffix, string.Empty).Replace(IntSuffix, string.Empty);
        }
    }
}
