/*
 * Builds a Models.Journey with a chosen JourneyStatus through one fluent setter; the status keeps
 * the enum's zero value when WithJourneyStatus is not called.
 */
using System.Collections.Generic;

using GalneNix.Enums;
using GalneNix.Extensions;

namespace GalneNix.Builder
{
    public class JourneyBuilder
    {
        private JourneyStatus _journeyStatus;
        private IEnumerable<InactiveFeature> _inactiveFeatures;

        public Models.Journey Build()
        {
            return new Models.Journey
            {
                JourneyStatus = _journeyStatus,
            };
        }

        public JourneyBuilder WithJourneyStatus(JourneyStatus journeyStatus)
        {
            _journeyStatus = journeyStatus;
            return this;
        }

        
    }
}
