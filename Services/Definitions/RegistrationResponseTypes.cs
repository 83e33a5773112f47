namespace Services.Definitions
{
    public enum RegistrationResponseTypes
    {
        NOT_ACTIVATED,
        COMPLETE,
        /// <summary>
        /// The uninstaller service's name for COMPLETE: the same state.
        /// </summary>
        Activated = COMPLETE
    }
}
