/*
 * Fluent builder that stores one communication type and wraps it in a HiCommunicationStatus when
 * Build is called; if no type is set, it is HiCommunicationType.None.
 */
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Builder
{
    public class HiCommunicationStatusBuilder
    {
        private HiCommunicationType _hiCommunicationType;

        public HiCommunicationStatus Build()
        {
            return new HiCommunicationStatus(_hiCommunicationType);
        }

        public HiCommunicationStatusBuilder WithType(HiCommunicationType type)
        {
            _hiCommunicationType = type;
            return this;
        }
    }
}
