/*
 * Builds a SettingInteractionsData from the interactions given to WithSettingsInteractions; with
 * none given, the result holds an empty list.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SettingInteractionsDataBuilder
    {
        private IEnumerable<SettingInteraction> _settingInteractionsList;

        public SettingInteractionsData Build()
        {
            IEnumerable<SettingInteraction> usedInteractionsList = _settingInteractionsList ?? new HashSet<SettingInteraction>();
            // A new list is copied from the source at Build time, keeping its order and any
            // duplicates, so later changes to the source do not show in the result.
            var uniqueSettingInteractionsList = new List<SettingInteraction>(usedInteractionsList);
            return new SettingInteractionsData
            {
                SettingInteractions = uniqueSettingInteractionsList
            };
        }

        public SettingInteractionsDataBuilder WithSettingsInteractions(IEnumerable<SettingInteraction> pSettingInteractdions)
        {
            _settingInteractionsList = pSettingInteractdions;
            return this;
        }
    }
}
