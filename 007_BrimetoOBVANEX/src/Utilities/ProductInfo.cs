namespace Brimeto.OBVANEX.Utilities
{
    /// <summary>
    /// Fixed folder names under My Documents. Other code builds paths from them, so renaming one
    /// moves where files are stored.
    /// </summary>
    public static class ProductInfo
    {
        /// <summary>
        /// Folder in MyDocuments where the Field app stores its files
        /// </summary>
        public static string FieldFolderName
        {
            get
            {
                return "TerraFlex";
            }
        }

        /// <summary>
        /// Folder in MyDocuments where the Rangefinder TFA stores its output files
        /// </summary>
        public static string RangefinderFolderName
        {
            get
            {
                return "Rangefinder";
            }
        }
    }
}
