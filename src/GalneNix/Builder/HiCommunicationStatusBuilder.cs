/*
 * Wraps a HiCommunicationType in a HiCommunicationStatus; without a call to WithType, Build uses
 * the enum's default value.
 */
using GalneNix.Enums;
using TeleCare.Models;

namespace GalneNix.Builder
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
