/*
 * Loads education lessons from the backend for a lesson category and a hearing device. It then
 * resolves a single lesson into its full content. The category overload of GetLessonWithContent
 * takes the first listed lesson, strips brace placeholders from its URI and loads it through the
 * URI overload. That overload sets each content item's type from the fields that are filled. It
 * also replaces each pager item with a PagerContent built from a separately fetched
 * ContentPagerItem. While offline, both loaders return null without making a request.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using GalneNix.Exceptions;
using GalneNix.Models;
using GalneNix.Models.Backend;
using GalneNix.Models.Backend.Wrappers;

namespace GalneNix.Services
{
    public class LessonBackendService : ILessonBackendService
    {
        private readonly IBackendUrlService _backendUrlService;
        private readonly IModelBackendService _modelBackendService;
        private readonly IAppConnectivityService _connectivityService;
        private readonly IJourneyLocalDataService _journeyLocalDataService;
        private readonly IHearingDeviceService _hearingDeviceService;

        public LessonBackendService(IBackendUrlService backendUrlService, IModelBackendService modelBackendService,
            IJourneyLocalDataService journeyLocalDataService, IAppConnectivityService connectivityService,
            IHearingDeviceService hearingDeviceService)
        {
            _backendUrlService = backendUrlService;
            _modelBackendService = modelBackendService;
            _journeyLocalDataService = journeyLocalDataService;
            _connectivityService = connectivityService;
            _hearingDeviceService = hearingDeviceService;
        }

        public async Task<EducationLessonsWrapper> GetLessons(LessonCategory category, HearingDevice device)
        {
            // The request URL is built from the category enum's name and the device URI.
            var lessonUri = _backendUrlService.GetLesson(category.ToString(), device.Uri);

            EducationLessonsWrapper lessons = await _modelBackendService
                .GetModelObject<EducationLessonsWrapper>(lessonUri, false);
            // A null response is logged and turned into an empty wrapper, so this overload does
            // not return null for a missing response.
            if (lessons == null)
            {
                Log.Error("Got not educational lessons");
                return new EducationLessonsWrapper();
            }

            return lessons;
        }

        public async Task<EducationLessonsWrapper> GetLessons(LessonCategory category)
        {
            var journey = _journeyLocalDataService.DataItem;
            var hearingDeviceMaybe = _hearingDeviceService.GetCurrentHearingDevice(journey);

            // Returns null when there is no valid current device; the category-based
            // GetLessonWithContent treats that like an empty list.
            if (!hearingDeviceMaybe.IsValid)
            {
                Log.Error("No Device found");
                return null;
            }

            var hearingDevice = hearingDeviceMaybe.Object;

            return await GetLessons(category, hearingDevice);
        }

        public async Task<Lesson> GetLessonWithContent(LessonCategory lessonCategory)
        {
            if (!_connectivityService.IsOnline)
            {
                return null;
            }

            EducationLessonsWrapper lessons = await GetLessons(lessonCategory);

            // A null wrapper, a null list or an empty list all yield null, which leads to the
            // NotFound exception below.
            Lesson fetchedLesson = (lessons != null && lessons.Lessons != null && lessons.Lessons.Count > 0)
                ? lessons.Lessons.FirstOrDefault()
                : null;

            if (fetchedLesson != null && fetchedLesson.Uri != null)
            {
                // The greedy pattern removes everything from the first '{' to the last '}'. For
                // example, "lessons/5{?lang}" becomes "lessons/5", and "a{x}b{y}" becomes "a".
                var regex = new System.Text.RegularExpressions.Regex("{.*}");
                fetchedLesson = await GetLessonWithContent(regex.Replace(fetchedLesson.Uri, ""));
            }
            else
            {
                // Also thrown when the first lesson has no Uri. Callers receive a BackendException
                // carrying a 404 response instead of null.
                throw new BackendException(new HttpResponseMessage(System.Net.HttpStatusCode.NotFound));
            }
            return fetchedLesson;
        }

        public async Task<Lesson> GetLessonWithContent(string uri)
        {
            if (!_connectivityService.IsOnline)
            {
                return null;
            }

            Lesson fetchedLesson = await _modelBackendService.GetModelObject<Lesson>(uri);

            // A missing lesson or a lesson without contents is returned as fetched, with no types
            // assigned.
            if (fetchedLesson == null || fetchedLesson.Contents == null) return fetchedLesson;

            for (var i = 0; i < fetchedLesson.Contents.Count; i++)
            {
                Content content = fetchedLesson.Contents[i];
                // Every item gets its type assigned first; only items classified as Pager get the
                // extra fetch below.
                UpdateContentType(content);

                if (content.Type != ContentType.Pager) { continue; }

                ContentPagerItem contentPagerItem =
                    await _modelBackendService.GetModelObject<ContentPagerItem>(content.ContentsUri);

                // When the pager fetch returns null, the steps below are skipped, but the item is
                // still replaced, with null passed to NewInstance.
                if (contentPagerItem != null)
                {
                    UpdateAllContentTypes(contentPagerItem.MediaContents);
                    UpdateAllContentTypes(contentPagerItem.TextContents);
                    CombineMediaWithTextPager(contentPagerItem);
                }

                // The replacement is made by index, which is why a for loop is used: assigning
                // into the list inside a foreach over it would throw.
                fetchedLesson.Contents[i] = PagerContent.NewInstance(content, contentPagerItem);
            }

            // Sorting runs after the pager substitution, using the default comparer of the element
            // type.
            fetchedLesson.Contents.Sort();

            return fetchedLesson;
        }

        private static void CombineMediaWithTextPager(ContentPagerItem pagerItem)
        {
            // Merging happens only when both lists are non-empty. Each media item's MediaItem is
            // copied onto the first text item with the same Order. For example, with media orders
            // {1, 3} and text orders {1, 2}, text item 1 gets media item 1's MediaItem, and media
            // item 3 is dropped.
            if (pagerItem.MediaContents != null &&
                pagerItem.TextContents != null &&
                pagerItem.MediaContents.Count > 0 &&
                pagerItem.TextContents.Count > 0)
            {
                foreach (Content mediaContent in pagerItem.MediaContents)
                {
                    int itemOrder = mediaContent.Order;
                    if (pagerItem.TextContents.Any(s => s.Order == itemOrder))
                    {
                        pagerItem.TextContents.First(s => s.Order == itemOrder).MediaItem = mediaContent.MediaItem;
                    }
                }
                // After merging, the media list is discarded, so only the text items carry the
                // media.
                pagerItem.MediaContents = null;
            }
        }

        private static void UpdateAllContentTypes(System.Collections.Generic.IList<Content> items)
        {
            if (items == null) return;

            foreach (Content item in items)
            {
                UpdateContentType(item);
            }
        }

        /// <summary>
        /// Text alone gives Text. Any media item decides the type from its media kind, whatever
        /// else is set. A contents URI without media gives Pager. When none of the three is set,
        /// the existing Type is left unchanged.
        /// </summary>
        private static void UpdateContentType(Content item)
        {
            var hasText = (item.Text != null);
            var hasMedia = (item.MediaItem != null);
            var hasContents = (item.ContentsUri != null);

            if (hasText && !hasMedia && !hasContents)
            {
                item.Type = ContentType.Text;
                return;
            }

            if (hasMedia)
            {
                item.Type = GetContentTypeFromMediaType(item.MediaItem.Type);
                return;
            }

            if (hasContents)
            {
                item.Type = ContentType.Pager;
            }
        }

        /// <summary>
        /// Video maps to Video, and every other media type maps to Image.
        /// </summary>
        private static ContentType GetContentTypeFromMediaType(MediaType mediaType)
        {
            switch (mediaType)
            {
                case MediaType.Video:
                    return ContentType.Video;
                default:
                    return ContentType.Image;
            }
        }
    }
}
