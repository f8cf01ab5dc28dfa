/*
 * Manages a list of satisfaction ratings that is meant to have one rated entry at a time, and
 * exposes that entry as SelectedRating. It observes each rating's IsRated changes. When a rating
 * becomes rated, it is selected, the previous selection is unrated, and an optional callback
 * reports the new choice. SetRating preselects a rating by value without firing that callback.
 * UnsetCurrentRating clears every rating and the selection. A flag shared between SetRating and
 * the property-changed handler tells the handler to skip the callback once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using static GalneNix.Constants;
using GalneNix.Extensions;
using GalneNix.Models;
using Telravio.Core.MVVM;
using Telravio.Core.Utils;

namespace GalneNix.ViewModels
{
    public class RatingViewModel : BaseViewModel
    {
        /// <summary>
        /// SetRating raises this just before it marks a previously unrated match as rated.
        /// OnSatisfactionPropertyChanged reads and clears it, so that programmatic change does not
        /// invoke the callback.
        /// </summary>
        private bool _suppressCallbackInPropertyChangedMethod;
        private IEnumerable<SatisfactionRating> _satisfactionRatings;
        private SatisfactionRating _selectedRating;
        private bool _showDescription;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        private string _title;

        /// <summary>
        /// Caches the IsRated property name after the first lookup in GetIsRatedPropertyName. It is
        /// static, so all instances share it.
        /// </summary>
        public static string _isRatedPropertyName;

        public IEnumerable<SatisfactionRating> SatisfactionRatings
        {
            get { return _satisfactionRatings; }
            set { SetValue(ref _satisfactionRatings, value); }
        }

        /// <summary>
        /// Holds the selection that the last accepted SelectedRating assignment replaced. The
        /// handler uses it to unrate the old choice.
        /// </summary>
        public SatisfactionRating SelectedRatingBeforeCurrent { get; private set; }

        public SatisfactionRating SelectedRating
        {
            get { return _selectedRating; }
            set
            {
                // A non-null rating that is not rated is refused, and the selection stays
                // unchanged. Null is always accepted, which UnsetCurrentRating relies on.
                if (value != null)
                {
                    if (value.IsRated == false)
                    {
                        return;
                    }
                }
                // The old selection is remembered before the change, so the handler can unrate it.
                SelectedRatingBeforeCurrent = _selectedRating;
                SetValue(ref _selectedRating, value);
            }
        }

        public bool ShowDescription
        {
            get { return _showDescription; }
            set { SetValue(ref _showDescription, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                SetValue(ref _isEnabled, value);
                // Passes the flag to every rating, which requires SatisfactionRatings to be set;
                // the constructor does that.
                SetSatisfactionEnabled(value);
            }
        }

        private void SetSatisfactionEnabled(bool enable)
        {
            foreach (SatisfactionRating satisfactionRating in SatisfactionRatings)
            {
                satisfactionRating.IsEnabled = enable;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetValue(ref _isVisible, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetValue(ref _title, value); }
        }

        public Action<SatisfactionRating> OnSelectedRatingChangedCallback { get; set; }

        public RatingViewModel(IEnumerable<SatisfactionRating> ratingsAvailableQuery)
        {
            // This goes through the SelectedRating setter. If NotRated reports IsRated as false,
            // the assignment is refused and the selection stays null.
            SelectedRating = SatisfactionRating.NotRated;

            // The list is built once, so the handlers attach to the same instances that
            // SatisfactionRatings exposes.
            var satisfactionRatings = ratingsAvailableQuery.ToList();
            SatisfactionRatings = satisfactionRatings;

            foreach (var satisfactionRating in satisfactionRatings)
            {
                // Removing the handler first prevents a double subscription to the same rating.
                satisfactionRating.PropertyChanged -= OnSatisfactionPropertyChanged;
                satisfactionRating.PropertyChanged += OnSatisfactionPropertyChanged;
            }
        }

        /// <summary>
        /// Sets the UI input to a preselected value.
        /// Additionally, all otherwise selected ratings are discarded.
        /// </summary>
        public void SetRating(int? rating)
        {
            // Nothing happens for a null rating or before the list is set.
            if (!rating.HasValue || NoSatisfactionRatingsAvailable())
            {
                return;
            }

            var ratingValue = rating;
            var preSelectedRating =
                SatisfactionRatings.FirstOrDefault(satisfactionRating => Equals(satisfactionRating.Value, ratingValue));

            if (preSelectedRating == null)
            {
                return;
            }

            var isRatedPropertyName = NameUtils.PropertyName(() => SelectedRating.IsRated);

            // If the match is not rated yet, the setter refuses it here. The selection then
            // happens in the handler once IsRated is set to true below.
            SelectedRating = preSelectedRating;
            
            if (!preSelectedRating.IsRated)
            {
                // Raised only for a match that is not yet rated, so the handler run by the
                // assignment below skips the callback. The flag is cleared again right afterwards
                // in any case.
                _suppressCallbackInPropertyChangedMethod = true;
            }
            preSelectedRating.IsRated = true;
            _suppressCallbackInPropertyChangedMethod = false;
            // Unrates every other rating, so the match is the only rated one afterwards.
            ResetWithSelectedRating(isRatedPropertyName, SelectedRating);
        }

        private void ResetWithSelectedRating(string isRatedPropertyName, SatisfactionRating selectedRating)
        {
            var otherRatings = GetAllOtherRatings(selectedRating);
            SetRatingsToUnrated(otherRatings, isRatedPropertyName);
        }

        private bool NoSatisfactionRatingsAvailable()
        {
            return SatisfactionRatings == null;
        }


        public void UnsetCurrentRating()
        {
            if (NoSatisfactionRatingsAvailable())
            {
                return;
            }

            // Every rating yields the same property name, so the first one is used to obtain it.
            var isRatedPropertyName = GetIsRatedPropertyName(SatisfactionRatings.First());
            SetRatingsToUnrated(SatisfactionRatings, isRatedPropertyName);
            // Null passes the setter guard, so both selection properties end up null.
            SelectedRating = null;
            SelectedRatingBeforeCurrent = null;
        }

        private void OnSatisfactionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var satisfactionRating = sender as SatisfactionRating;
            if (satisfactionRating == null)
            {
                return;
            }

            var propertyName = e.PropertyName;
            var isRatedPropertyName = GetIsRatedPropertyName(satisfactionRating);

            // Only IsRated changes matter, and all other property changes are ignored.
            if (!Equals(propertyName, isRatedPropertyName))
            {
                return;
            }

            var isSatisfactionRatingRated = satisfactionRating.IsRated;
            if (isSatisfactionRatingRated)
            {
                // Selecting a rated rating also moves the old selection into
                // SelectedRatingBeforeCurrent.
                SelectedRating = satisfactionRating;
            }

            // Unrating the old selection can run this handler again for that rating with IsRated
            // false, and in that nested call nothing is selected and no callback runs.
            if (SelectedRatingBeforeCurrent != null && SelectedRatingBeforeCurrent.IsRated)
            {
                SelectedRatingBeforeCurrent.IsRated = false;
            }

            if (OnSelectedRatingChangedCallback == null)
            {
                return;
            }

            // The callback reports only a rating that becomes rated, not one being cleared.
            if (!isSatisfactionRatingRated)
            {
                return;
            }

            // One callback is suppressed per SetRating, and the flag is reset so the next user
            // choice calls back again.
            if (_suppressCallbackInPropertyChangedMethod)
            {
                _suppressCallbackInPropertyChangedMethod = false;
                return;
            }

            if (SelectedRating == null)
            {
                return;
            }

            OnSelectedRatingChangedCallback(SelectedRating);
        }

        private IEnumerable<SatisfactionRating> GetAllOtherRatings(SatisfactionRating changedSatisfactionRating)
        {
            return SatisfactionRatings.Where(satisfaction => !Equals(satisfaction, changedSatisfactionRating));
        }

        /// <summary>
        /// The name is computed from the first rating passed in and then reused from the static
        /// cache.
        /// </summary>
        private static string GetIsRatedPropertyName(SatisfactionRating satisfactionRating)
        {
            if (string.IsNullOrEmpty(_isRatedPropertyName))
            {
                _isRatedPropertyName = NameUtils.PropertyName(() => satisfactionRating.IsRated);
            }
            return _isRatedPropertyName;
        }

        /// <summary>
        /// Sets IsRated to false on each rating it is given.
        /// </summary>
        private static void SetRatingsToUnrated(IEnumerable<SatisfactionRating> ratingsToBeReset,
            string isRatedPropertyName)
        {
            foreach (var rating in ratingsToBeReset)
            {
                rating.IsRated = false;
            }
        }
    }
}
