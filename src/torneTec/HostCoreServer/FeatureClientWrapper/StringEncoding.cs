namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    /// <summary>
    /// Character encoding of a native string.
    /// </summary>
    public enum StringEncoding
    {
        SE_UTF8,
        SE_UTF16,
        SE_ASCII,
        SE_LOCALE,
        SE_CP1252
    }
}
