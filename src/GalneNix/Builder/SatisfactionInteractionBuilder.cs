/*
 * Makes a SatisfactionInteraction whose only set value is its creation date, formatted by
 * DateUtils.ConvertToUSDateTime.
 */
using System;
using Telravio.Core.Utils;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SatisfactionInteractionBuilder
    {
        /// <summary>
        /// Unset, this is default(DateTime), which is DateTime.MinValue, and Build still formats
        /// it.
        /// </summary>
        private DateTime _createDateOfSatisfactions;
        public SatisfactionInteraction Build()
        {
            return new SatisfactionInteraction
            {
                CreateDateText = DateUtils.ConvertToUSDateTime(_createDateOfSatisfactions)
            };
        }

        public SatisfactionInteractionBuilder WithCreateDate(DateTime createDateOfSatisfactions)
        {
            _createDateOfSatisfactions = createDateOfSatisfactions;
            return this;
        }
    }
}
