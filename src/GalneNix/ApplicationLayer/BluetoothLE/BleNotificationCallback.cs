/*
 * Receives BLE notifications tagged with a UUID string and untyped data, and routes them by UUID
 * to one method per notification kind. Active program and bonded device notices are passed on to
 * an IBleNotificationCallbackHandler. That handler is resolved once from the Autofac container
 * when the object is built, so the container must be ready first, and every later notification
 * reaches the same handler instance. Each method converts the dynamic data to the dictionary type
 * it expects at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telravio.Core.Logging;
using Autofac;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.Configuration;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
    public class BleNotificationCallback : IBleNotificationCallback
    {
        /// <summary>
        /// Holds any object in a reference wrapper; since Equals is not overridden, each Wrap call
        /// yields a distinct dictionary key even for the same wrapped value, so adding to userInfo
        /// cannot hit a duplicate key.
        /// </summary>
        public class NSObjectWrapper
        {
            public object aObject;
            public NSObjectWrapper(object obj)
            {
                aObject = obj;
            }

            public static NSObjectWrapper Wrap(object obj)
            {
                return new NSObjectWrapper(obj);
            }
        }


        #region constants

        private const string _activeProgramInfoNotification = "ActiveProgramInfoNotification";
        private const string _batteryStatusNotification = "BatteryStatusNotification";
        private const string _bondedDeviceInfoNotification = "BondedDeviceInfoNotification";
        private const string _obleVolumeNotification = "ObleVolumeNotification";

        #endregion

        #region fields

        private Dictionary<object, string> userInfo;

        private IBleNotificationCallbackHandler _bleNotificationCallbackHandler;
        #endregion

        #region public methods

        public BleNotificationCallback()
        {
            _bleNotificationCallbackHandler = ResolveBleNotificationCallbackHandler();
        }

        public void ActiveProgramInfoReceived(string uuid, dynamic data)
        {
            try
            {
                // The conversion from dynamic happens at run time; data of another type throws
                // here and is logged by the catch below instead of reaching the caller.
                Dictionary<EnumEarSide, ActiveProgramInfo> activeProgramInfo = data;
                ActiveProgramInfo programInfo = null;
                userInfo = new Dictionary<object, string>();
                // ContainsKey short-circuits before TryGetValue, so programInfo is only
                // overwritten for a side that is present.
                if (activeProgramInfo.ContainsKey(EnumEarSide.Left) && activeProgramInfo.TryGetValue(EnumEarSide.Left, out programInfo) && programInfo != null)
                {
                    var value = NSObjectWrapper.Wrap(programInfo);
                    var sideInfo = "left";
                    userInfo.Add(value, sideInfo);
                }

                if (activeProgramInfo.ContainsKey(EnumEarSide.Right) && activeProgramInfo.TryGetValue(EnumEarSide.Right, out programInfo) && programInfo != null)
                {
                    var value = NSObjectWrapper.Wrap(programInfo);
                    var sideInfo = "right";
                    userInfo.Add(value, sideInfo);
                }

                // Only one side is forwarded: the right entry if the Right key exists (even when
                // its value is null), else the left entry, else null. For example, with both sides
                // present the handler gets the right side's info.
                _bleNotificationCallbackHandler.ActiveProgramInfoReceived(programInfo);
            }
            catch (Exception exception)
            {
                Log.Error("ActiveProgramInfoReceived Exception: " + exception);
            }
        }

        public void BatteryStatusReceived(string uuid, dynamic data)
        {
            // This conversion is not inside a try block, so data of another type throws out to the
            // caller of NotificationReceived.
            Dictionary<EnumEarSide, int> batteryStatus = data;
            NSObjectWrapper value;
            string sideInfo = null;
            // Left takes precedence, so when both sides are present sideInfo is "left".
            if (batteryStatus.ContainsKey(EnumEarSide.Left))
            {
                sideInfo = "left";
            }
            else if (batteryStatus.ContainsKey(EnumEarSide.Right))
            {
                sideInfo = "right";
            }

            value = NSObjectWrapper.Wrap(batteryStatus.Values.ToArray()[0]);
            userInfo = new Dictionary<object, string>();
            userInfo.Add(value, sideInfo);
            userInfo = null;
        }

        public void BondedDeviceInfoReceived(string uuid, dynamic data)
        {
            // The data payload is not read; only the fact that a bonded-device notification
            // arrived is forwarded.
            _bleNotificationCallbackHandler.BondedDeviceInfoRecieved();
            userInfo = null;
        }

        public void ObleVolumeNotificationReceived(string uuid, dynamic data)
        {
            object value = NSObjectWrapper.Wrap(data);
            string key = "ObleVolume";
            userInfo = new Dictionary<object, string>();
            userInfo.Add(value, key);
            userInfo = null;
        }

        public void NotificationReceived(string uuid, dynamic data)
        {
            // Matching is exact and case-sensitive against the uppercase UUID strings; any other
            // UUID, including a lowercase form of a listed one, falls to the default case and is
            // ignored.
            switch (uuid)
            {
                // Both UUIDs lead to the same active program info handling.
                case "8B8225E0-0F0C-40BB-B422-3770FA72A864":
                case "C8F7FAC0-21B2-45B8-87F8-BD49A13EFF49":
                    ActiveProgramInfoReceived(uuid, data);
                    break;
                case "00002A19-0000-1000-8000-00805F9B34FB":
                    BatteryStatusReceived(uuid, data);
                    break;
                case "34DFC7CB-5252-430B-BA6D-DF2FE87914E7":
                    BondedDeviceInfoReceived(uuid, data);
                    break;
                case "8B820C6D-0F0C-40BB-B422-3770FA72A864":
                    ObleVolumeNotificationReceived(uuid, data);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private methods

        private IBleNotificationCallbackHandler ResolveBleNotificationCallbackHandler()
        {
            // Throws InvalidCastException if the configured container is not an ILifetimeScope.
            using (var scope = ((ILifetimeScope)AutofacContainer.IoCContainer).BeginLifetimeScope())
            {
                return scope.Resolve<IBleNotificationCallbackHandler>();
            }
        }
        #endregion
    }
}
