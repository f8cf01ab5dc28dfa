/*
 * Holds the device references for the left and right side and answers which device or devices
 * belong to a side. SetHi fills a slot, GetHi and the two GetList overloads read the slots back,
 * and ResetHis clears both. GetMasterHi picks a slot from the side stored in the configuration
 * service rather than from a parameter.
 */
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Models
{
    public class PairedHis
    {
        readonly IHiConfigurationInfoService _hiConfigurationInfoService;
        public IDevice LeftHi { get; set; }
        public IDevice RightHi { get; set; }

        public PairedHis(IHiConfigurationInfoService hiConfigurationInfoService)
        {
            _hiConfigurationInfoService = hiConfigurationInfoService;
        }

        /// <summary>
        /// A side of Both or None matches neither branch, so both slots stay unchanged.
        /// </summary>
        public void SetHi(EnumSide earSide, IDevice hiDevice)
        {
            if (EnumSide.Left == earSide)
            {
                LeftHi = hiDevice;
            }
            else if (EnumSide.Right == earSide)
            {
                RightHi = hiDevice;
            }
        }


        public IDevice GetHi(EnumSide earSide)
        {
            if (EnumSide.Left == earSide)
            {
                return LeftHi;
            }
            if (EnumSide.Right == earSide)
            {
                return RightHi;
            }
            return null;
        }
            
        /// <summary>
        /// Unlike the parameterless overload, this adds a slot even when it is null, so Both can
        /// return two entries with nulls among them. None returns an empty list.
        /// </summary>
        public IList<IDevice> GetList(EnumSide earSide)
        {
            IList<IDevice> hisList = new List<IDevice>();
            if (EnumSide.Both == earSide)
            {
                hisList.Add(LeftHi);
                hisList.Add(RightHi);
            }
            else if (EnumSide.Left == earSide)
            {
                hisList.Add(LeftHi);
            }
            else if (EnumSide.Right == earSide)
            {
                hisList.Add(RightHi);
            }
            return hisList;
        }

        /// <summary>
        /// Any device other than LeftHi, including null or a device held in neither slot, is
        /// reported as Right.
        /// </summary>
        public EnumSide GetSideForHiDevice(IDevice device)
        {
            return (Equals(LeftHi, device) ? EnumSide.Left: EnumSide.Right);
        }

        public IList<IDevice> GetList()
        {
            IList<IDevice> hisList = new List<IDevice>();
            if (LeftHi != null)
            {
                hisList.Add(LeftHi);
            }
            if (RightHi != null)
            {
                hisList.Add(RightHi);
            }
            return hisList;
        }

        public void ResetHis()
        {
            LeftHi = null;
            RightHi = null;
        }

        /// <summary>
        /// With the configured side Both, the right device is returned; None gives null.
        /// </summary>
        public IDevice GetMasterHi()
        {
            switch (_hiConfigurationInfoService.HiSide)
            {
                case EnumSide.Left:
                    return LeftHi;
                case EnumSide.Right:
                    return RightHi;
                case EnumSide.Both:
                    // Considering right one is master Hi
                    return RightHi;
                case EnumSide.None:
                    return null;
                default:
                    return null;
            }
        }
    }
}
