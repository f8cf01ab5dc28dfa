/*
 * Holds the display data for one journey achievement: the shown image, the images for the
 * unachieved and achieved states, the reached flags, a title, an alert message and a command.
 * Every value comes from the constructor. Each property raises a change notification through
 * SetValue when it is set.
 */
using GalneNix.Enums;
using System.Windows.Input;

namespace GalneNix.ViewModels
{
    public class JourneyAchievementViewModel : BaseViewModel
    {
        string _imageSource;
        string _unAchievedImageSource;
        string _achievedImageSource;
        AchievementsReachedFlags _achievementReachedFlag;
        ICommand _command;
        string _title;
        string _alertMessage;

        /// <summary>
        /// Kept separate from the unachieved and achieved images. Nothing here chooses between them
        /// or updates it when AchievementsReachedFlag changes.
        /// </summary>
        public string ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                SetValue(ref _imageSource, value, nameof(ImageSource));
            }
        }

        public string UnAchievedImageSource
        {
            get
            {
                return _unAchievedImageSource;
            }
            set
            {
                SetValue(ref _unAchievedImageSource, value, nameof(UnAchievedImageSource));
            }
        }

        public string AchievedImageSource
        {
            get
            {
                return _achievedImageSource;
            }
            set
            {
                SetValue(ref _achievedImageSource, value, nameof(AchievedImageSource));
            }
        }

        /// <summary>
        /// Stores the flags value only. Nothing in this class reads it.
        /// </summary>
        public AchievementsReachedFlags AchievementsReachedFlag
        {
            get
            {
                return _achievementReachedFlag;
            }
            set
            {
                SetValue(ref _achievementReachedFlag, value, nameof(AchievementsReachedFlag));
            }
        }

        /// <summary>
        /// Supplied by the creator and stored as given. It may be null if the creator passes null.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                SetValue(ref _command, value, nameof(Command));
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetValue(ref _title, value, nameof(Title));
            }
        }

        public string AlertMessage
        {
            get
            {
                return _alertMessage;
            }
            set
            {
                SetValue(ref _alertMessage, value, nameof(AlertMessage));
            }
        }


        /// <summary>
        /// Each argument is assigned through its property setter rather than its field, so every
        /// value goes through SetValue during construction.
        /// </summary>
        public JourneyAchievementViewModel(string imageSource, string unachievedImageSource, string achievedImageSource, AchievementsReachedFlags achievementFlag, string title, string alertMessage, ICommand command)
        {
            ImageSource = imageSource;
            UnAchievedImageSource = unachievedImageSource;
            AchievedImageSource = achievedImageSource;
            AchievementsReachedFlag = achievementFlag;
            Title = title;
            AlertMessage = alertMessage;
            Command = command;
        }

    }
}
