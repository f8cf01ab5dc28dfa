/*
 * Loads the education lessons from the backend when the view model is initialised and shows them
 * in a list view that must be assigned beforehand. Tapping a lesson wraps it in a new assignment
 * and pushes a content page for it. A failed load is logged and leaves the list unchanged.
 */
using Telravio.Core.Logging;
using GalneNix.Models;
using GalneNix.Models.Backend.Wrappers;
using GalneNix.Services;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class DebugEducationalLessonViewModel : BaseViewModel
    {
        readonly IModelBackendService _modelBackendService;
        readonly IBackendUrlService _backendUrlService;

        public ListView LessonListView { get; set; }

        public DebugEducationalLessonViewModel(IModelBackendService modelBackendService, IBackendUrlService backendUrlService)
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;

        }
        /// <summary>
        /// This is async void, so callers cannot await the load. LessonListView must already be
        /// set, because it is used directly once the lessons arrive.
        /// </summary>
        public async override void Init()
        {
            base.Init();
            try
            {
                var educationLessonsWrapper = await _modelBackendService.GetModelObject<EducationLessonsWrapper>(_backendUrlService.EducationLessons, false);
                if (educationLessonsWrapper != null && educationLessonsWrapper.Lessons != null)
                {
                    LessonListView.ItemsSource = educationLessonsWrapper.Lessons;
                    LessonListView.ItemTapped += (sender, itemTappedArgs) =>
                    {
                        // The tap handler ignores any item that is not a Lesson.
                        var lesson = itemTappedArgs.Item as Lesson;
                        if (lesson != null)
                        {
                            // Only Lesson is set on the new assignment. Its other members keep
                            // whatever the Assignment type gives them.
                            var assignment = new Assignment
                            {
                                Lesson = lesson
                            };
                            Navigation.PushAsync(new GenericContentPage(assignment));
                        }
                    };
                }

            }
            catch (System.Exception e)
            {
                Log.Exception(e);
            }


        }

    }
}
