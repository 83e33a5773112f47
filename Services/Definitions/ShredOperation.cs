namespace Services.Definitions
{
    /// <summary>
    /// What the drive shredder overwrites: only the free space, or every file on the drive.
    /// </summary>
    public enum ShredOperation
    {
        ShredFreeSpace,
        ShredDriveCompletly
    }
}
