/*
 * Declares PopupSourceService as an IPopupSourceService, adding no members of its own.
 */
using Services.Interfaces;

namespace Services
{
    public class PopupSourceService : IPopupSourceService
    {
    }
}
