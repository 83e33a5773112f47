namespace Services.Interfaces
{
    /// <summary>
    /// Source of the popups the services raise; registered as one shared instance.
    /// </summary>
    public interface IPopupSourceService
    {
    }
}
