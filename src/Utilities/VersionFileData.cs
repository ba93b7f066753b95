namespace DalriZo.Utilities
{
    /// <summary>
    /// The values of the version file; blank when the file is missing.
    /// </summary>
    public struct VersionFileData
    {
        public string appVersion;
        public string rbacVersion;
        public string rbacDescription;
        public string appDescription;
        public string buildConfig;
    }
}
