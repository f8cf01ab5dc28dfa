/*
 * Stack layout that rebuilds its children from a bound item sequence. Whenever Items is assigned a
 * sequence, the existing children are cleared and one view per item is created from ItemTemplate,
 * with that item as its binding context. Only assigning a new sequence triggers a rebuild; changes
 * inside the sequence are not watched. ItemTemplate must be set before Items, because it is read
 * only during the rebuild.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class TemplateableStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(TemplateableStackLayout));

        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            "Items",
            typeof(IEnumerable<object>),
            typeof(TemplateableStackLayout),
            null,
            propertyChanged: OnItemsChanged);

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public IEnumerable<object> Items
        {
            get { return (IEnumerable<object>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public static void OnItemsChanged(BindableObject bindableStackLayout, object oldItems, object newItems)
        {
            var stackLayout = bindableStackLayout as TemplateableStackLayout;
            if (stackLayout == null)
                return;

            // A null value, or one that is not an IEnumerable<object>, returns early and leaves
            // the old children in place. A List<int> is skipped this way too, since covariance
            // does not cover value types.
            var enumerableItems = newItems as IEnumerable<object>;
            if (enumerableItems == null)
                return;

            stackLayout.Children.Clear();

            foreach (var item in enumerableItems)
            {
                // The template's root must be a View, or the cast throws. A fresh view is created
                // for every item, so three items yield three new children.
                var childView = (View)stackLayout.ItemTemplate.CreateContent();
                childView.BindingContext = item;
                stackLayout.Children.Add(childView);
            }
        }
    }
}
