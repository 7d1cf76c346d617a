namespace TabletProject
{
    //Different ways we can save. 
    public enum SupportedTypes
    {
        /// <summary>
        /// ERR comes first, so a default or zero-valued SupportedTypes is ERR.
        /// </summary>
        ERR, JPG, STR, SPF
    }
}
