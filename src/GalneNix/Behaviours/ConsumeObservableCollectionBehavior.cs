/*
 * Keeps a Picker's rows in step with a bound ObservableCollection of Setting and mirrors the
 * chosen row into the two-way SelectedItem property. Replacing Collection unhooks the old
 * settings, refills the picker and moves the CollectionChanged subscription to the new collection.
 * Later collection changes are dispatched through a table keyed by change action. Each listed
 * setting's PropertyChanged is watched so that its row label follows NameWithSuffixes. A picker
 * index always means a position in the list of settings with a non-empty Name, and both directions
 * recompute that list from the current Collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Telravio.Core.Logging;
using Telravio.Core.Utils;
using GalneNix.Models;
using Xamarin.Forms;

using NotifyCollectionChangedAction = System.Collections.Specialized.NotifyCollectionChangedAction;
using NotifyCollectionChangedEventArgs = System.Collections.Specialized.NotifyCollectionChangedEventArgs;
using NotifyCollectionChangedEventHandler = System.Collections.Specialized.NotifyCollectionChangedEventHandler;
using INotifyCollectionChanged = System.Collections.Specialized.INotifyCollectionChanged;

namespace GalneNix.Behaviours
{
    public class ConsumeObservableCollectionBehavior : Behavior<Picker>
    {
        /// <summary>
        /// Every new Collection value, including one arriving through a binding, rewires the picker
        /// in OnCollectionPropertyChanged.
        /// </summary>
        public static readonly BindableProperty CollectionProperty = BindableProperty.Create("Collection",
            typeof(ObservableCollection<Setting>),
            typeof(ConsumeObservableCollectionBehavior),
            propertyChanged: OnCollectionPropertyChanged);

        /// <summary>
        /// Two-way, so a row picked by the user flows back to the binding source; a value set from
        /// the source moves the picker through OnSelectedItemChanged.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem",
            typeof(Setting),
            typeof(ConsumeObservableCollectionBehavior),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// Only Add, Remove, Replace and Reset are handled. Move is logged in
        /// OnCollectionChanged and otherwise ignored.
        /// </summary>
        private readonly Dictionary<NotifyCollectionChangedAction, Action<NotifyCollectionChangedEventArgs>> _onCollectionChanged;

        /// <summary>
        /// Null until OnAttachedTo runs, and InitPickerItemsWithCollection does nothing while it is
        /// null.
        /// </summary>
        protected Picker Picker { get; set; }

        public ObservableCollection<Setting> Collection
        {
            get { return (ObservableCollection<Setting>) GetValue(CollectionProperty); }
            set { SetValue(CollectionProperty, value); }
        }

        public Setting SelectedItem
        {
            get { return (Setting) GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ConsumeObservableCollectionBehavior()
        {
            // Reset rebuilds from the current Collection property rather than from the event
            // arguments.
            _onCollectionChanged = new Dictionary<NotifyCollectionChangedAction, Action<NotifyCollectionChangedEventArgs>>
            {
                { NotifyCollectionChangedAction.Add, OnAdded },
                { NotifyCollectionChangedAction.Remove, OnRemoved },
                { NotifyCollectionChangedAction.Replace, OnReplaced },
                { NotifyCollectionChangedAction.Reset, args => InitPickerItemsWithCollection(Collection) }
            };
        }

        protected override void OnAttachedTo(Picker bindable)
        {
            // Picker is assigned before the binding context is copied, so a Collection that
            // arrives through that binding finds the picker and fills it.
            Picker = bindable;
            Picker.BindingContextChanged += OnPickerBindingContextChanged;
            OnPickerBindingContextChanged(bindable, null);

            // On iOS the selection is read when the picker loses focus; on other platforms it is
            // read on every index change. Removing each handler before adding it keeps a second
            // attach from subscribing twice.
            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
            {
                Picker.Unfocused -= OnUnfocused;
                Picker.Unfocused += OnUnfocused;
            }
            else
            {
                Picker.SelectedIndexChanged -= OnSelectedIndexInPickerChanged;
                Picker.SelectedIndexChanged += OnSelectedIndexInPickerChanged;
            }

            base.OnAttachedTo(bindable);
        }

        private void OnPickerBindingContextChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker == null)
            {
                return;
            }
            // Copying the picker's context lets the Collection and SelectedItem bindings resolve
            // against the same source as the picker.
            BindingContext = picker.BindingContext;
        }

        protected override void OnDetachingFrom(Picker bindable)
        {
            base.OnDetachingFrom(bindable);
        }

        public static void OnCollectionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = bindable as ConsumeObservableCollectionBehavior;

            if (behavior == null)
            {
                return;
            }

            var oldCollection = oldValue as ObservableCollection<Setting>;
            var newCollection = newValue as ObservableCollection<Setting>;

            // Order matters here: the old settings are unsubscribed first, then the refill
            // subscribes the new ones, and only then does the collection-level handler move to the
            // new collection.
            behavior.RemoveListenersOfOldCollection(oldCollection);
            behavior.InitPickerItemsWithCollection(newCollection);
            behavior.StopListeningTo(oldCollection);
            behavior.StartListeningTo(newCollection);
        }

        /// <summary>
        /// Clears the rows and adds the NameWithSuffixes of each setting with a non-empty Name. A
        /// null collection leaves the picker empty. Example: for settings A named P1, B with an
        /// empty name and C named P2, the picker shows two rows, and row 1 stands for C.
        /// </summary>
        private void InitPickerItemsWithCollection(IEnumerable<Setting> itemsFromCollection)
        {
            if (Picker == null)
                return;

            IList<string> pickerItems = Picker.Items;
            pickerItems.Clear();

            if (itemsFromCollection == null)
            {
                return;
            }

            var validSettings = itemsFromCollection.Where(GetSettingIsValidToBeInCollectionPredecate());
            foreach (Setting settingValue in validSettings)
            {
                pickerItems.Add(settingValue.NameWithSuffixes);
                StartListenToSettingPropertyChanged(settingValue);
            }
        }

        /// <summary>
        /// The settings the picker lists, in its order: a picker index is an index into this list.
        /// </summary>
        private static List<Setting> GetSettingsInPicker(IEnumerable<Setting> collection)
        {
            return collection.Where(GetSettingIsValidToBeInCollectionPredecate()).ToList();
        }

        /// <summary>
        /// The filling of the rows and the index mapping both use this one predicate, so any change
        /// to it moves both together.
        /// </summary>
        private static Func<Setting, bool> GetSettingIsValidToBeInCollectionPredecate()
        {
            return setting => !string.IsNullOrEmpty(setting.Name);
        }

        private void RemoveListenersOfOldCollection(IEnumerable<Setting> collectionToUnsubscribe)
        {
            if (collectionToUnsubscribe == null)
            {
                return;
            }

            // Null entries are logged and skipped rather than stopping the unsubscribe loop.
            foreach (Setting setting in collectionToUnsubscribe)
            {
                if (setting == null)
                {
                    Log.Error("Setting must not be null");
                    continue;
                }
                StopListenToSettingPropertyChanged(setting);
            }
        }

        private void OnSettingDataChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyNameHavingChanged = e.PropertyName;
            var changedSetting = sender as Setting;

            if (changedSetting == null)
                return;

            // Only a change reported for NameWithSuffixes reaches the picker; any other property
            // change returns here.
            if (!string.Equals(NameUtils.PropertyName(() => changedSetting.NameWithSuffixes), propertyNameHavingChanged))
            {
                return;
            }

            HandleNameOfSettingChanged(changedSetting);
        }

        private void HandleNameOfSettingChanged(Setting changedSetting)
        {
            // The row is found again from the filtered current Collection, and a setting that is
            // no longer listed is ignored.
            var indexOfChangedSetting = GetSettingsInPicker(Collection).IndexOf(changedSetting);
            if (indexOfChangedSetting < 0)
            {
                return;
            }

            // The label write is marshalled onto the main thread instead of running on the thread
            // that raised PropertyChanged.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Picker.Items[indexOfChangedSetting] = changedSetting.NameWithSuffixes;
            });
        }

        private void OnUnfocused(object sender, EventArgs e)
        {
            // Reuses the index-change path, so iOS maps the row to a setting the same way as other
            // platforms.
            OnSelectedIndexInPickerChanged(sender, e);
        }

        private void OnSelectedIndexInPickerChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker == null)
            {
                return;
            }

            int selectedIndex = picker.SelectedIndex;

            // The picker reports -1 when no row is chosen, which clears SelectedItem. Setting
            // SelectedItem triggers OnSelectedItemChanged, which writes the same index back to the
            // picker.
            if (selectedIndex < 0)
            {
                SelectedItem = null;
            }
            else
            {
                SelectedItem = GetSettingsInPicker(Collection)[selectedIndex];
            }

        }

        private void StopListeningTo(INotifyCollectionChanged collectionToUnsubscribe)
        {
            if (collectionToUnsubscribe == null)
            {
                return;
            }

            collectionToUnsubscribe.CollectionChanged -= OnCollectionChanged;
        }

        private void StartListeningTo(INotifyCollectionChanged collectionToSubscribe)
        {
            if (collectionToSubscribe == null)
            {
                return;
            }

            collectionToSubscribe.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction changedAction = e.Action;
            if (!_onCollectionChanged.ContainsKey(changedAction))
            {
                Log.Warning(string.Format("Type of change not supported for processing: {0}", changedAction));
                return;
            }

            // Actions without an entry, such as Move, are logged as warnings above and dropped.
            _onCollectionChanged[changedAction](e);
        }

        private void OnAdded(NotifyCollectionChangedEventArgs args)
        {
            var oldItems = args.NewItems;
            IList<string> pickerItems = Picker.Items;

            if (pickerItems == null)
            {
                Log.Error("Invalid state, cannot proceed");
                return;
            }

            // New settings that pass the name filter are appended to the end of the rows using
            // their ToString text, and each one is subscribed for label changes.
            var validSettings = oldItems.Cast<Setting>()
                .Where(GetSettingIsValidToBeInCollectionPredecate());
            foreach (var newSettingValue in validSettings)
            {
                if (newSettingValue == null)
                    continue;

                pickerItems.Add(newSettingValue.ToString());
                HandleAddedNewSettingToExistingCollection(newSettingValue);
            }
                
        }
            

        private void HandleAddedNewSettingToExistingCollection(Setting newSetting)
        {
            if (newSetting == null)
            {
                return;
            }
            StartListenToSettingPropertyChanged(newSetting);
        }

        private void StartListenToSettingPropertyChanged(Setting newSetting)
        {
            // Removing before adding keeps at most one subscription per setting, so refilling the
            // picker more than once never doubles the handler.
            StopListenToSettingPropertyChanged(newSetting);
            newSetting.PropertyChanged += OnSettingDataChanged;
        }

        private void StopListenToSettingPropertyChanged(Setting newSetting)
        {
            newSetting.PropertyChanged -= OnSettingDataChanged;
        }

        private void OnRemoved(NotifyCollectionChangedEventArgs args)
        {
            var oldItems = args.OldItems;

            IList<string> pickerItems = Picker.Items;
            if (pickerItems == null)
            {
                Log.Error("Invalid state, cannot proceed");
                return;
            }

            foreach (var oldSettingValue in oldItems)
            {
                if (oldSettingValue == null)
                    continue;

                // Removes the first row whose text equals the removed item's ToString.
                pickerItems.Remove(oldSettingValue.ToString());
            }
        }

        private void OnReplaced(NotifyCollectionChangedEventArgs args)
        {
            var oldItems = args.OldItems;
            var newItems = args.NewItems;

            IList<string> pickerItems = Picker.Items;
            if (pickerItems == null)
            {
                Log.Error("Invalid state, cannot proceed");
                return;
            }
            // The old setting's ProgramNumber is used as the row to overwrite, and numbers outside
            // the current rows are skipped. Example: an old setting with ProgramNumber 2 and a
            // picker with four rows puts the new item's text into row 2 and moves the label
            // listener from the old setting to the new one.
            for (int i = 0; i < oldItems.Count; ++i)
            {
                var oldItem = oldItems[i];
                if (oldItem == null)
                    continue;
                int oldSettingIndex = ((Setting)oldItem).ProgramNumber;
                var newItem = newItems[i];
                if (oldSettingIndex >= 0 && oldSettingIndex < pickerItems.Count)
                {
                    pickerItems[oldSettingIndex] = newItem.ToString();
                    StopListenToSettingPropertyChanged(oldItem as Setting);
                    StartListenToSettingPropertyChanged(newItem as Setting);
                }
            }
        }

        public static void OnSelectedItemChanged(BindableObject bindable, object oldItem, object newItem)
        {
            var behavior = bindable as ConsumeObservableCollectionBehavior;

            if (behavior == null)
            {
                return;
            }

            var targetPicker = behavior.Picker;
            var selectedSetting = newItem as Setting;
            // A null or unlisted setting gives -1 from IndexOf, which clears the picker's
            // selection.
            var indexOfSetting = GetSettingsInPicker(behavior.Collection).IndexOf(selectedSetting);
            targetPicker.SelectedIndex = indexOfSetting;
        }
    }
}
