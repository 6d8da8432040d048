/*
 * Sets up the app's service container at startup. It runs the platform hook first, then registers
 * the factories the platform supplies, then the shared services as ready-built instances, and
 * finally the in-memory repository manager. Order matters because the shared services whose code
 * is shown resolve IBaseUrl and ISettingsService in their field initializers while they are being
 * constructed here.
 */
using System;
using Raldetia.Employee.Mobile.Common.Repositories.Interfaces;
using Raldetia.Employee.Mobile.Common.Repositories.Memory;
using Raldetia.Employee.Mobile.Common.Services.Impl;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common
{
    public static class Bootstrap
    {
        public static void Begin(Func<ILocationService> locationService, 
                                 Func<IBaseUrl> baseUrlService, 
                                 Func<IAlertService> alertService,
                                 Func<ILocalizeService> localizeService,
                                 Func<IFileZipService> fileZipService,
                                 Func<IFileDownloadService> fileDownloadService,
                                 Func<IFileStorageService> fileStorageService,
                                 Func<ILaunchAppService> launchAppService,
                                 Action platformSpecificBegin,
                                 bool persistData = false)
        {
            // Runs before any registration here, so whatever it sets up is already in place when
            // the lines below execute.
            platformSpecificBegin();

            ServiceContainer.Register(locationService);
            ServiceContainer.Register(baseUrlService);
            ServiceContainer.Register(alertService); 
            ServiceContainer.Register(launchAppService);
            ServiceContainer.Register(localizeService);
            ServiceContainer.Register(fileZipService);
            ServiceContainer.Register(fileDownloadService);
            ServiceContainer.Register(fileStorageService);
            
            // Register Services 
            ServiceContainer.Register<ISettingsService>(new SettingsService()); 
            // Each service below is constructed on the spot. Those that resolve ISettingsService
            // during construction need the settings registration above to come first.
            ServiceContainer.Register<IContentCategoryService>(new ContentCategoryService());
            ServiceContainer.Register<IContentCategoryElementService>(new ContentCategoryElementService());
            ServiceContainer.Register<ICountryService>(new CountryService());
            ServiceContainer.Register<IPersonaService>(new PersonaService());
            ServiceContainer.Register<ISplashService>(new SplashService());

            // Register Repositories
            if (persistData)
            {
                // Only the in-memory store is supported. Passing persistData as true stops startup
                // with this exception before any repository manager is registered.
                throw new NotSupportedException("No persist data required");
            }

            // Register the memory model
            ServiceContainer.Register<IRepositoryManager>(() =>
            {
                // Registered as a factory rather than as a ready-built instance, unlike the
                // services above.
                return new MemoryRepositoryManager();
            }
            );
        }
    }
}
