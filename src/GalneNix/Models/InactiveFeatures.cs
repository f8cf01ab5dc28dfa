/*
 * Wraps the features switched off for the user and answers whether the lesson journey is among
 * them.
 */
namespace GalneNix.Models
{
    using Enums;

    using System.Collections.Generic;
    using System.Linq;

    public class InactiveFeatures
    {
        private readonly IEnumerable<InactiveFeature> _inactiveFeatures;

        public InactiveFeatures(IEnumerable<InactiveFeature> inactiveFeatures)
        {
            // Null input becomes an empty set, so the methods below never see null.
            var features = inactiveFeatures ?? new HashSet<InactiveFeature>();
            _inactiveFeatures = features;
        }

        public List<InactiveFeature> ToList()
        {
            // Returns a new list, so callers cannot change the stored features through it.
            return new List<InactiveFeature>(_inactiveFeatures);
        }

        public bool IsJourneyInactive()
        {
            return _inactiveFeatures.Contains(InactiveFeature.LESSON_ACTIVE_JOURNEY);
        }
    }
}
