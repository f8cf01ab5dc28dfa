/*
 * Lets a MasterDetailPage's Detail be driven by a binding. The behavior copies the page's binding
 * context, and each non-null Page bound to Detail is assigned to
 * ContainingMasterDetailPage.Detail. Nothing here sets ContainingMasterDetailPage, so until it is
 * assigned every detail change is logged as an error and dropped.
 */
using System;
using System.Runtime.CompilerServices;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Behaviours
{
    public class MasterDetailPageDetailBindingBehaviour : Behavior<MasterDetailPage>
    {
        /// <summary>
        /// The default Page is created once and shared by every instance of this behavior, which is
        /// why OnAttachedTo checks for it by reference.
        /// </summary>
        public static readonly BindableProperty DetailProperty =
            BindableProperty.Create("Detail", typeof (Page), typeof (MasterDetailPageDetailBindingBehaviour), new Page(), propertyChanged:OnDetailChanged);

        public Page Detail
        {
            get { return (Page) GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        /// <summary>
        /// When this is null, SetDetailPage logs an error and leaves the page unchanged.
        /// </summary>
        public MasterDetailPage ContainingMasterDetailPage { get; set; }

        protected override void OnAttachedTo(MasterDetailPage bindable)
        {
            base.OnAttachedTo(bindable);

            // Follows later context changes on the page and also copies the current context right
            // away, so bindings on Detail resolve from the start.
            bindable.BindingContextChanged += OnMasterDetailBindingContextChanged;
            OnMasterDetailBindingContextChanged(bindable, EventArgs.Empty);
            // The bound Detail is put in place on attach; a blank page of its own while none is
            // bound, as the shared default page can have only one parent.
            SetDetailPage(this, Detail != null && !ReferenceEquals(Detail, DetailProperty.DefaultValue) ? Detail : new Page());
        }

        private void OnMasterDetailBindingContextChanged(object sender, EventArgs e)
        {
            var masterDetailPage = sender as MasterDetailPage;
            if (masterDetailPage == null)
            {
                Log.Error("Wrong type");
                return;
            }
            BindingContext = masterDetailPage.BindingContext;
        }

        private static void OnDetailChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var behaviour = bindable as MasterDetailPageDetailBindingBehaviour;
            if (behaviour == null)
            {
                Log.Error(string.Format("Type of BindableObject is wrong {0}", bindable.GetType()));
                return;
            }

            var newDetailPage = newvalue as Page;
            // A null value is ignored, so the previous detail page stays in place.
            if (newDetailPage == null)
            {
                return;
            }

            SetDetailPage(behaviour, newDetailPage);
        }

        private static void SetDetailPage(MasterDetailPageDetailBindingBehaviour behavior, Page newDetailPage)
        {
            MasterDetailPage masterDetailPage = behavior.ContainingMasterDetailPage;
            if (masterDetailPage == null)
            {
                Log.Error("Containing view was not given");
                return;
            }

          masterDetailPage.Detail =  newDetailPage;
        }

    }
}
