/*
 * Controls a busy indicator and an overlay, exposes whether it is running or stopped, and declares
 * an event for state changes.
 */
using System;

namespace GalneNix.Services
{
    public enum ActivityIndicationState
    {
        Running,
        Stopped
    }

    public interface IActivityIndicationService
    {
        void StartActivityIndicator();

        void EndActivityIndicator();

        void ShowActivityIndicationOverlay();

        void DismissActivityIndicationOverlay();

        ActivityIndicationState State { get; }

        event EventHandler<ActivityIndicationStateArgs> IndicatorStatusChanged;
    }
}
