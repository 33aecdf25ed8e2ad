namespace JallaNix.Workspace.AppPrefs
{
    public enum PreferenceType
    {   /** show or hide temp gage */
        /// <summary>
        /// Preference for showing the temperature gage.
        /// </summary>
        SHOW_TEMP_GAGE,
        /** invalid error flag */
        INVALID
    }
}
