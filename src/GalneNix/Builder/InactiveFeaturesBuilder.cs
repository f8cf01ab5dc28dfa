/*
 * Turns a list of feature names into an InactiveFeatures set of InactiveFeature enum values, and
 * the HashSet drops duplicates. A missing list yields an empty set rather than an error.
 */
using System;
using System.Collections.Generic;
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Builder
{
    #region Using

    #endregion

    public class InactiveFeaturesBuilder
    {
        #region Private Members
        private IEnumerable<string> _deactivatedFeatures;
        #endregion

        #region Public Methods
        public InactiveFeatures Build()
        {
            var features = new HashSet<InactiveFeature>();

            if (_deactivatedFeatures == null)
            {
                return CreateInactiveFeatures(features);
            }

            foreach (string deactiveFeature in _deactivatedFeatures)
            {
                InactiveFeature inactiveFeature;
                // Enum.TryParse matches names case-sensitively and also accepts numeric strings.
                // When a string matches nothing, the out value is the enum's zero value, and that
                // value is added.
                Enum.TryParse(deactiveFeature, out inactiveFeature);
                features.Add(inactiveFeature);
            }

            return CreateInactiveFeatures(features);
        }

        private static InactiveFeatures CreateInactiveFeatures(IEnumerable<InactiveFeature> inactiveFeatures)
        {
            return new InactiveFeatures(inactiveFeatures);
        }

        public InactiveFeaturesBuilder WithDeactivatedFeatures(IEnumerable<string> deactivatedFeatures)
        {
            _deactivatedFeatures = deactivatedFeatures;
            return this;
        }
        #endregion
    }
}
