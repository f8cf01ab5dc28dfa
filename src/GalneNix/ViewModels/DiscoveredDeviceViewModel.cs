/*
 * Holds one discovered device entry for the discovery list; IsSelected is the only property that
 * raises a change notification, so the list can restyle the chosen row.
 */
using Foundation.Core.BusinessLayer.Configuration;
using System;
using System.Collections.Generic;

namespace GalneNix.ViewModels
{
    public class DiscoveredDeviceViewModel : BaseViewModel
    {
        private bool isSelected = false;

		#region Public properties
        public EnumEarSide EarSide { get; set; }

        public IList<String> Guids { get; set; }

        public string HiName { get; set; }

        public int Id { get; set; }

        public bool IsMonaural { get; set; }

		public String MissingHiText { get; set; }

        public bool IsSelected {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;

                // The other properties are filled when the entry is built in Scan and raise no
                // notification.
                NotifyPropertyChange("IsSelected");
            }
        }
        #endregion

    }
}
