/*
 * Holds settable UI and logic state for resolving deep links.
 */
namespace GalneNix.Services
{
    public interface IDeepLinkResolvingService
    {
        UIState UIState { get; set; }

        LogicState LogicState { get; set; }
   
    }
}
