/*
 * Takes journey data, reports per module number whether bonus lessons are activated, and updates
 * them with a bool callback.
 */
using GalneNix.Models;
using System;

namespace GalneNix.Services
{
    public interface IBonusLessonService
    {
        void Initialize(JourneyData data);

        bool AreBonusLessonsActivated(int numberOfModule);

        void UpdateBonusLessons(HearingSuccessModule module, Action<bool> callback);
    }
}
