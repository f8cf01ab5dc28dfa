/*
 * Decides whether an info button reacts to a tap by checking its text against a fixed set of
 * localized resource strings.
 */
using System;
using System.Collections.Generic;
using GalneNix.Resources;

namespace GalneNix.ApplicationLayer.Utilities
{
    public class InfoButtonUtils
    {

        public InfoButtonUtils()
        {
        }

        public bool IsTapEnabled(String infoButtonText)
        {
            // The list is rebuilt from AppResources on every call and matched by exact string
            // equality, so the text must equal the resource string as currently localized.
            return InfoButtonWithTapEnabled().Contains(infoButtonText);
        }

        List<String> InfoButtonWithTapEnabled()
        {
            return new List<String>
            {
                AppResources.UserGuideMyStatisticsTitle,
                AppResources.CaptionUserGuide,
                AppResources.PairingMoreSettings,
                AppResources.BTSettingsMoreSettings,
                AppResources.MotionSensorTitle,
                AppResources.UserGuideDataLoggingTitle,
                AppResources.UserGuideNeleSwitchTitle,
                AppResources.PreFittingQuestionnaireTitle
            };
        }
    }
}
