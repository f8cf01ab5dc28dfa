/*
 * Exercises the core navigation, command-queue and locator services against small in-process
 * doubles. The navigation tests map view model types to page types in a resolver and hand one
 * RecordingPlatform to NavigationService as both its platform and its event source. They then read
 * the outcome from the platform's page stack and from the view models' call logs. The command
 * tests enqueue bodies on a CommandExecutionService and await a result command to learn when
 * earlier ones have run. The locator test builds an empty locator and registers types after it was
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Locator.Factories;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using Telravio.Core.Services;
using Xunit;

namespace GalneNix.Tests
{
    public class CoreTests
    {
        class ViewModelA : INavigateable
        {
            /// <summary>
            /// Navigation callbacks in the order received: "to" on arrival, "from" on leaving.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public void NavigatedTo(BaseNavigationArgs arg) { Calls.Add("to"); }
            public void NavigateFrom(BaseNavigationArgs arg) { Calls.Add("from"); }
        }
        /// <summary>
        /// Derived from ViewModelA so the same service can carry it, while it still maps to its own
        /// page, PageB.
        /// </summary>
        class ViewModelB : ViewModelA { }
        public class PageA { public object BindingContext; }
        public class PageB : PageA { }

        // The platform side of navigation: records what the service shows and pops like a device would.
        class RecordingPlatform : IPlatformNavigation<PageA, ViewModelA>, IPlatformNavigationEventProvider
        {
            /// <summary>
            /// The top of this stack is the page on show; pushes from both navigation kinds and
            /// pops from both back kinds meet here.
            /// </summary>
            public readonly Stack<PageA> Pages = new Stack<PageA>();
            public EventHandler NavigationPushed { get; set; }
            public EventHandler NavigationPopped { get; set; }
            public Task NavigateAsync(PageA page) { Pages.Push(page); return Task.CompletedTask; }
            public Task NavigateModalAsync(PageA page) { Pages.Push(page); return Task.CompletedTask; }
            public void ProcessBindingContext(PageA page, ViewModelA viewModel) { page.BindingContext = viewModel; }
            /// <summary>
            /// Raises NavigationPopped as a device back press would, calling the property directly,
            /// so a handler must be set on it before Back runs; BackModal raises nothing.
            /// </summary>
            public Task Back() { Pages.Pop(); NavigationPopped(this, EventArgs.Empty); return Task.CompletedTask; }
            public Task BackModal() { Pages.Pop(); return Task.CompletedTask; }
            public Maybe<PageA> CurrentPageOnNavigationStack() { return default(Maybe<PageA>); }
            public object WrapPageInNavigationRoot(PageA page) { return page; }
            public void ProcessToolbarItemForPage(ToolbarArgs toolbarArgs, PageA page) { }
        }

        [Fact]
        public async Task NavigatingToAViewModelShowsItsMappedPageAndBackReturns()
        {
            var resolver = new ResolveViewForViewModelService();
            resolver.AddMappings(new[]
            {
                NavigationMapping<Type, Type>.FromTypes(typeof(ViewModelA), typeof(PageA)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ViewModelB), typeof(PageB))
            });
            var platform = new RecordingPlatform();
            // The recorder is passed twice: once as the platform that shows pages and once as the
            // source of its pop events.
            var service = new NavigationService<ViewModelA, PageA>(platform, platform, resolver);
            var first = new ViewModelA();
            var second = new ViewModelB();

            service.Navigate(first);
            service.Navigate(second);
            // Navigating to second shows PageB, picked by ViewModelB's own mapping rather than its
            // base type's, with second as the binding context.
            Assert.IsType<PageB>(platform.Pages.Peek());
            Assert.Same(second, platform.Pages.Peek().BindingContext);

            await service.BackAsync();

            // After BackAsync, first is current again and has seen "to" twice (on the first
            // navigation and on the return), while second's last call is "from".
            Assert.Same(first, service.GetCurrentViewModelMaybe().Object);
            Assert.Equal("from", second.Calls[second.Calls.Count - 1]);
            Assert.Equal(new[] { "to", "to" }, first.Calls);
        }

        [Fact]
        public void AModalOnTopHoldsNonModalItemsAsideUntilItLeaves()
        {
            var resolver = new ResolveViewForViewModelService();
            resolver.AddMapping(NavigationMapping<Type, Type>.FromTypes(typeof(ViewModelA), typeof(PageA)));
            var platform = new RecordingPlatform();
            var service = new NavigationService<ViewModelA, PageA>(platform, platform, resolver);
            var root = new ViewModelA();
            var modal = new ViewModelA();
            var behindModal = new ViewModelA();

            service.Navigate(root);
            service.NavigateModal(modal);
            service.Navigate(behindModal);
            // The modal shown after root keeps the top spot: behindModal, navigated non-modally
            // while the modal is up, does not become current.
            Assert.Same(modal, service.GetCurrentViewModelMaybe().Object);

            // Simulates the platform reporting a pop; the modal leaves and the held-back
            // behindModal becomes current.
            service.OnPlatformNavigationPopped(this, EventArgs.Empty);

            Assert.Same(behindModal, service.GetCurrentViewModelMaybe().Object);
        }

        [Fact]
        public async Task CommandsOfOneKeyRunInOrderOnAServiceThreadAndResultsComeBack()
        {
            var service = new CommandExecutionService();
            var ran = new List<int>();
            // Called from a pool thread, as the repositories' async code calls it.
            await Task.Run(() =>
            {
                // Twenty bodies share the key "ble" and are enqueued from a pool thread without
                // awaiting, each appending its index under a lock.
                for (var i = 0; i < 20; i++)
                {
                    var n = i;
                    service.EnqueueAsync(new EnqueableCommandBuilder().WithKey("ble").WithBody(() => { lock (ran) ran.Add(n); }).Build());
                }
            });

            // The result command has the same key, so it runs after all twenty: 20 entries times
            // 10 gives the 200 asserted, and the list must read 0 to 19 in order.
            var result = await service.EnqueueWithResultAsync(new EnqueableCommandWithResultBuilder<int>()
                .WithKey("ble").WithBodyWithResult(new Func<int>(() => ran.Count * 10)).Build());

            Assert.Equal(200, result);
            Assert.Equal(Enumerable.Range(0, 20), ran);
            // All the work for the one key ran on a single service thread.
            Assert.Equal(1, service.NumberOfCurrentlyUsedServiceThreads());
        }

        [Fact]
        public async Task AFailingCommandWithResultFaultsItsTaskAndTheQueueGoesOn()
        {
            var service = new CommandExecutionService();
            // The body throws, and that InvalidOperationException surfaces when the returned task
            // is awaited.
            var failing = service.EnqueueWithResultAsync(new EnqueableCommandWithResultBuilder<int>()
                .WithBodyWithResult(new Func<int>(() => throw new InvalidOperationException("no answer"))).Build());
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing);

            // A later command on the same service still runs and returns its value, so a faulted
            // command does not stop the queue.
            var next = await service.EnqueueWithResultAsync(new EnqueableCommandWithResultBuilder<string>()
                .WithBodyWithResult(new Func<string>(() => "ok")).Build());
            Assert.Equal("ok", next);
        }

        public interface IGreeter { string Hello(); }
        public class Greeter : IGreeter { public string Hello() { return "hi"; } }

        [Fact]
        public void TheLocatorResolvesSingleInstancesRegisteredAfterItWasBuilt()
        {
            var locator = LocatorFactory.CreateLocator();
            // The locator is built empty; IGreeter is only registered afterwards, on the finished
            // locator.
            Assert.False(locator.IsRegistered<IGreeter>());

            locator.Register<Greeter, IGreeter>();
            // RecordingPlatform is mapped to null; the test expects it to resolve under its own
            // type all the same.
            locator.RegisterMultiple(new Dictionary<Type, Type> { { typeof(RecordingPlatform), null } });

            // Two Resolve calls give the same instance; CreateInstance is only checked to give a
            // working greeter.
            Assert.Same(locator.Resolve<IGreeter>(), locator.Resolve<IGreeter>());
            Assert.Equal("hi", locator.CreateInstance<IGreeter>().Hello());
            Assert.NotNull(locator.Resolve<RecordingPlatform>());
        }
    }
}
