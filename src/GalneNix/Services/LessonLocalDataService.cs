/*
 * Caches lessons for offline use in a dictionary keyed by category name or by URI; the
 * AbstractDataService base persists it to a local file. Each request first asks the backend
 * service. A fetched lesson replaces the cached entry and triggers a store. The result is then
 * read back from the cache, so a null fetch, as happens while offline, returns the last stored
 * copy or null. A BackendException from the category lookup propagates before the cache is
 * consulted.
 */
using System;
using GalneNix.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class LessonLocalDataService : AbstractDataService<ModelCollectionWrapper<System.Collections.Generic.IDictionary<string, LessonData>>>, ILessonDataService
    {
        private readonly ILessonBackendService _lessonBackendService;

        public LessonLocalDataService(ILocalDataStorageService localDataStorageService, ILessonBackendService lessonBackendService)
            : base(localDataStorageService)
        {
            _lessonBackendService = lessonBackendService;
        }

        /// <summary>
        /// Must complete before any GetLessonAsync call. When the base loaded nothing, an empty
        /// wrapper with an empty dictionary is created.
        /// </summary>
        public async override Task Initialize()
        {
            await base.Initialize();

            if (DataItem == null)
            {
                DataItem = new ModelCollectionWrapper<IDictionary<string, LessonData>>();
                if (DataItem.Items == null)
                {
                    DataItem.Items = new Dictionary<string, LessonData>();
                }
            }
        }

        public async Task<Lesson> GetLessonAsync(LessonCategory lessonCategory)
        {
            Lesson fetchedLesson = await _lessonBackendService.GetLessonWithContent(lessonCategory);

            // The category's enum name is the cache key, so category and URI lookups are stored as
            // separate entries.
            return await GetCachedLessonAndStoreEventually(lessonCategory.ToString(), fetchedLesson);
        }

        public async Task<Lesson> GetLessonAsync(string uri)
        {
            Lesson fetchedLesson = await _lessonBackendService.GetLessonWithContent(uri);

            return await GetCachedLessonAndStoreEventually(uri, fetchedLesson);
        }

        private async Task<Lesson> GetCachedLessonAndStoreEventually(string key, Lesson fetchedLesson)
        {
            if (fetchedLesson != null)
            {
                // Remove-then-Add is used because Dictionary.Add throws on an existing key.
                if (DataItem.Items.ContainsKey(key))
                {
                    DataItem.Items.Remove(key);
                }
                DataItem.Items.Add(key, LessonData.FromLesson(fetchedLesson));

                // The store call is not awaited, so this method continues and returns before the
                // write has finished.
                StoreDataItemAsync(DataItem);
            }
            LessonData data;

            // The returned lesson is rebuilt from the stored LessonData rather than being the
            // fetched instance itself.
            if (DataItem.Items.TryGetValue(key, out data))
            {
                return data.ToLesson();
            }

            return null;
        }

        protected override void SendUpdatedMessage()
        {
        }

        protected override LocalStorageFileName LocalStorageFileName
        {
            get { return "lessonOfflineDataCollection.json"; }
        }
    }
}
