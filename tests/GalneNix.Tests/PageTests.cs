/*
 * Builds every page in the app's view-model-to-page table with a view model made the way the app
 * makes it, and reports all failures at once. Each view model is made off the main thread while
 * the main thread pumps; the resolver then creates the mapped page and the view model is set as
 * its binding context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Telravio.Core.MVVM;
using Xamarin.Forms;
using Xunit;

namespace GalneNix.Tests
{
    /// <summary>
    /// Shares the RunningApp fixture with the other classes in the "app" collection, which xUnit
    /// does not run in parallel.
    /// </summary>
    [Collection("app")]
    public class PageTests
    {
        private readonly RunningApp _app;

        public PageTests(RunningApp app)
        {
            _app = app;
        }

        // A view model as the app makes it: from the container, or, where a builder makes it, with the services
        // its constructor takes.
        private static object Make(Type viewModel)
        {
            // ResolveOptional gives null for unregistered types, so those fall through to the
            // builder or constructor cases.
            var registered = AppContainer.Container.ResolveOptional(viewModel);
            if (registered != null) return registered;
            if (viewModel == typeof(ViewModels.HtmlContentPageViewModel))
            {
                return new Builder.HtmlContentPageViewModelBuilder().WithTitle("Privacy").WithHtmlFileName("GalneNix.Resources.Legal.gb.privacy.html").Build();
            }
            // Picks the constructor with the most parameters and resolves each one from the
            // container; an unregistered parameter type throws and is recorded as a failure.
            var constructor = viewModel.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => AppContainer.Container.Resolve(p.ParameterType)).ToArray());
        }

        [Fact]
        public void EveryPageOfTheNavigationTableIsBuiltWithItsViewModel()
        {
            _app.SignIn();
            var resolver = (ResolveViewForViewModelService)App.Locator.Resolve<IResolveViewForViewModelService>();
            var failures = new List<string>();

            foreach (var mapping in resolver.Mappings)
            {
                try
                {
                    // View models are made off the main thread, which keeps pumping meanwhile.
                    var making = System.Threading.Tasks.Task.Run(() => Make(mapping.ViewModel));
                    // Pumps the main thread until the task finishes, so Result below returns
                    // without blocking.
                    AppStart.Pump(() => making.IsCompleted);
                    var viewModel = making.Result;
                    // As NavigationService and FormsNavigationWrapper do: the mapped page, then its binding context.
                    var page = (BindableObject)resolver.CreateForViewModel<object, object>(viewModel);
                    page.BindingContext = viewModel;
                    Assert.IsAssignableFrom(mapping.Page, page);
                }
                catch (Exception e)
                {
                    // Reflection wraps constructor exceptions, so the inner one is reported when
                    // present; only its first message line and four stack lines are kept.
                    failures.Add(mapping.ViewModel.Name + " -> " + mapping.Page.Name + ": " + (e.InnerException ?? e).GetType().Name + " " + (e.InnerException ?? e).Message.Split('\n')[0] + " @ " + string.Join(" < ", (e.InnerException ?? e).StackTrace.Split('\n').Take(4)));
                }
            }

            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
