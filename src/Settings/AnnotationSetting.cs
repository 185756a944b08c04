namespace CEActAnnotations.Settings
{
    /// <summary>
    /// Constants shared by the annotation settings.
    /// </summary>
    public static class AnnotationSetting
    {
        /// <summary>
        /// Code 39 start and stop character, wrapped around the code text.
        /// </summary>
        public const string START_STOP_CHAR = "*";
    }
}
