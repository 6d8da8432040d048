/*
 * Data template selectors that build list cells in code for content category items and their
 * elements. Each selector builds one DataTemplate in its constructor and returns it for every
 * item, and it throws for items of any other type. The element template binds its labels to the
 * item, and it takes the favourite command and its visibility from the binding context of the page
 * passed in. The favourite button is added only when that page is a HomeDetailsPage.
 */
using System;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Forms.Views;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.Converters
{
    public class ContentCategoryElementRequestDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ContentCategoryElementRequestTemplate { get; set; }

        /// <summary>
        /// This is read once, in the constructor, from the application resource "WhiteColor". The
        /// cast throws if that key is missing or does not hold a Color.
        /// </summary>
        private Color ColorOfText { get; }

        /// <summary>
        /// The page itself is captured by the template lambda. Its BindingContext is read each time
        /// a cell is created, not when the selector is built.
        /// </summary>
        public ContentCategoryElementRequestDataTemplateSelector(ContentPage page)
        {
            ColorOfText = (Color) Application.Current.Resources["WhiteColor"];
            
            ContentCategoryElementRequestTemplate = new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                // The font family comes from a platform-specific application resource, and the
                // favourite button reuses it below.
                var icon = new Label
                {
                    Margin = new Thickness(20, 10, 5, 10),
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 20,
                    WidthRequest = 30,
                    TextColor = ColorOfText,
                    FontFamily = (OnPlatform<string>) Application.Current.Resources["FontAwesomeSolid"]
                };

                // Bindings given only a path resolve against the cell's binding context, which is
                // the list item.
                icon.SetBinding(Label.TextProperty, "ContentCategoryElementIcon");

                var text = new Label
                {
                    Margin = 10,
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = ColorOfText,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                // The text is a glyph code point, so it renders as an icon only with the icon font
                // assigned below.
                var favouriteButton = new Button {Text = "\uF004", FontSize = 20};
                favouriteButton.HorizontalOptions = LayoutOptions.End;
                favouriteButton.BackgroundColor = Color.Transparent;
                favouriteButton.FontFamily = icon.FontFamily;
                favouriteButton.SetBinding(Button.TextColorProperty, "ContentCategoryElementColor");
                // The explicit Source makes the command and its visibility come from the page's
                // view model rather than the item. The parameter stays item-bound and passes the
                // element's name.
                favouriteButton.SetBinding(Button.CommandProperty, new Binding {Path = "FavouriteCommand", Source = page.BindingContext});
                favouriteButton.SetBinding(Button.IsVisibleProperty, new Binding {Path = "SearchMode", Source = page.BindingContext});
                favouriteButton.SetBinding(Button.CommandParameterProperty, "ContentCategoryElementName");
                
                text.SetBinding(Label.TextProperty, "ContentCategoryElementName");

                // Children are inserted at fixed indexes, so the order is icon, text, and then the
                // optional button.
                layout.Children.Insert(0, icon);
                layout.Children.Insert(1, text);

                // Only a HomeDetailsPage gets the favourite button. On other pages the button and
                // its bindings are created but never shown.
                if (page is HomeDetailsPage)
                {
                    layout.Children.Insert(2, favouriteButton);
                }

                return new ViewCell {View = layout};
            });
        }
        
        /// <summary>
        /// There is a single template, so this check only enforces the item type.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is ContentCategoryElementRequest))
                throw new InvalidOperationException("Items must be derived from ContentCategoryElementRequest");

            return ContentCategoryElementRequestTemplate;
        }
    }
    
    public class ContentCategoryRequestDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ContentCategoryRequestTemplate { get; set; }

        public ContentCategoryRequestDataTemplateSelector()
        {
            ContentCategoryRequestTemplate = new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                // A narrow coloured strip bound to the category's header colour. It sits left of
                // the name.
                var color = new BoxView
                {
                    WidthRequest = 8
                };

                var text = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15,
                    Margin = 20
                };

                layout.Children.Insert(0, color);
                layout.Children.Insert(1, text);

                text.SetBinding(Label.TextProperty, "ContentCategoryName");
                color.SetBinding(BoxView.ColorProperty, "ContentCategoryHeaderBackgroundColour");

                return new ViewCell { View = layout };
            });
        }
        
        /// <summary>
        /// As in the element selector, any item of another type throws rather than falling back to
        /// a default template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is ContentCategoryRequest))
                throw new InvalidOperationException("Items must be derived from ContentCategoryRequest");

            return ContentCategoryRequestTemplate;
        }
    }
}
