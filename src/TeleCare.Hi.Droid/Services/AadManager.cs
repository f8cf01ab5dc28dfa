/*
 * Android implementation of IAadManager that reports the activity feature as neither available nor
 * allowed: both checks return false, and the enable, disable, initialize, start and stop calls do
 * nothing. The activity lookup, activity name and notification methods throw
 * NotImplementedException. The two authorization flags and the current activity are plain
 * auto-properties with no side effects.
 */
using System;
using BluetoothLE.Core.BusinessLayer.Manager;


namespace TeleCare.Hi.Droid.Services
{
    public class AadManager : IAadManager
    {
        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public bool IsAadAvailable()
        {
            return false;
        }

        public bool IsAadAllowed()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void StartAad()
        {
        }

        public void StopAad()
        {
        }

        public EnumActivityType GetActivity(object activityType)
        {
            throw new NotImplementedException();
        }

        public string GetActivityName(EnumActivityType activityType)
        {
            throw new NotImplementedException();
        }

        public void NotifyAboutAad(EnumActivityType activityType, bool isProgramChanged = false)
        {
            throw new NotImplementedException();
        }

        public bool IsLocationAuthorized { get; set; }

        public bool IsMotionActivityAuthorized { get; set; }

        public EnumActivityType CurrentActivity { get; set; }

        #region "AadEvents"

        public event EventHandler<EnumActivityType> ActivityTypeChanged;

        public void ProcessActivityInUniversalProgram(EnumActivityType activityType)
        {
        }

        #endregion

    }
}
