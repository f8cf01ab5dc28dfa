/*
 * Gathers the values for a JourneyAchievementViewModel: a general image plus separate unachieved
 * and achieved images, an AchievementsReachedFlags value, a title, an alert message and a command.
 * Each With call stores one value on this instance and returns it, so the calls can come in any
 * order. Build hands all the values to the constructor.
 */
using System.Windows.Input;
using GalneNix.Enums;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class JourneyAchievementViewModelBuilder
    {
        #region Private Members
        private ICommand _command;
        private string _imageSource;
        private string _unachievedImageSource;
        private string _achievedImageSource;
        /// <summary>
        /// Holds the enum's zero value unless WithAchievementFlag is called.
        /// </summary>
        private AchievementsReachedFlags _achievementFlag;
        private string _title;
        private string _alertMessage;
        #endregion

        #region Public Methods
        public JourneyAchievementViewModel Build()
        {
            // The command is the last constructor argument even though it is the first field. The
            // three image sources go first, in the order general, unachieved, achieved.
            return new JourneyAchievementViewModel(_imageSource, _unachievedImageSource, _achievedImageSource,
                                                   _achievementFlag, _title, _alertMessage, _command);
        }

        public JourneyAchievementViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithAlertMessage(string alertMessage)
        {
            _alertMessage = alertMessage;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithCommand(ICommand command)
        {
            _command = command;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithImageSource(string imageSource)
        {
            _imageSource = imageSource;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithUnachievedImageSource(string unachievedImageSource)
        {
            _unachievedImageSource = unachievedImageSource;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithAchievedImageSource(string achievedImageSource)
        {
            _achievedImageSource = achievedImageSource;
            return this;
        }

        public JourneyAchievementViewModelBuilder WithAchievementFlag(AchievementsReachedFlags achievementFlag)
        {
            _achievementFlag = achievementFlag;
            return this;
        }
        #endregion
    }
}
