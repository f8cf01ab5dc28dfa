/*
 * Contract for a service that tracks the user's motion activity, holds location and motion
 * permission flags, exposes the current activity and declares an event carrying each new activity;
 * callers can enable, start and stop tracking.
 */
using System;

namespace BluetoothLE.Core.BusinessLayer.Manager
{
    public interface IAadManager
    {
        bool IsLocationAuthorized { get; set; }
        bool IsMotionActivityAuthorized { get; set; }

        EnumActivityType CurrentActivity { get; set; }

        event EventHandler<EnumActivityType> ActivityTypeChanged;

        void Enable();
        void Disable();

        bool IsAadAvailable();

        bool IsAadAllowed();

        void Initialize();

        void StartAad();
        void StopAad();

        /// <summary>
        /// Takes the activity value as dynamic, so the contract names no platform activity type.
        /// </summary>
        EnumActivityType GetActivity(dynamic activityType);

        string GetActivityName(EnumActivityType activityType);

        void NotifyAboutAad(EnumActivityType activityType, bool isProgramChanged = false);

        void ProcessActivityInUniversalProgram(EnumActivityType activityType);
    }
}
