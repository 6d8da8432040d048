/*
 * View model for a web page showing one content element, tracking whether that element is a
 * favourite. The favourites list from the settings service holds element names, and the icon
 * switches between a filled and an empty heart image to match membership. UpdateFavourite toggles
 * membership and writes the list back through the service.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class WebPageViewModel : BasePageViewModel
    {
        public readonly ISettingsService _settingsService =
            ServiceContainer.Resolve<ISettingsService>();
        
        public readonly IBaseUrl _baseUrlService =
            ServiceContainer.Resolve<IBaseUrl>();

        /// <summary>
        /// These are image file names for the favourite and non-favourite states.
        /// </summary>
        private readonly string favouriteIcon = "fullheart.png";

        private readonly string nonFavouriteIcon = "heart.png";

        private string _favouriteIcon = "heart.png";

        public WebPageViewModel(ContentCategoryElement categoryElement)
        {
            // The initial icon depends on whether the element's name is already in the stored
            // favourites.
            FavouriteIcon = _settingsService.Favourites.Contains(categoryElement.Name) ? favouriteIcon : nonFavouriteIcon;
        }

        public string FavouriteIcon
        {
            get { return _favouriteIcon; }
            set { RaiseAndUpdate(ref _favouriteIcon, value); }
        }

        /// <summary>
        /// This toggles membership by name. For example, with favourites ["A"], element "A" gets
        /// the empty heart and the list becomes empty; with favourites empty, it gets the full
        /// heart and the list becomes ["A"].
        /// </summary>
        public void UpdateFavourite(ContentCategoryElement categoryElement)
        {
            var favourites = _settingsService.Favourites;

            if (_settingsService.Favourites.Contains(categoryElement.Name))
            {
                FavouriteIcon = nonFavouriteIcon;
                favourites.Remove(categoryElement.Name);
            }
            else
            {
                FavouriteIcon = favouriteIcon;
                favourites.Add(categoryElement.Name);
            }

            // The list is assigned back through the Favourites setter, so the service receives the
            // changed list even if its getter returned a copy.
            _settingsService.Favourites = favourites;
        }
    }
}
