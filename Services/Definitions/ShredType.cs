namespace Services.Definitions
{
    /// <summary>
    /// How a file's contents are overwritten before it is deleted: 3, 7 or 35 passes.
    /// </summary>
    public enum ShredType
    {
        NoPass,
        RandomPass,
        NSA
    }
}
