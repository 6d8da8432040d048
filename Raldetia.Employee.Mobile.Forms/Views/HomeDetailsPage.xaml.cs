/*
 * Syncs data in the background and shows its progress, then sets up the page's lists, search entry
 * and clear button from a view model. The constructor starts a download from the app sync URL only
 * when settings say data is not yet updated and the device is online. Progress events from the
 * download service fill the progress panel. OnAppearing waits for that download before it
 * initialises the view model and binds the controls in code. Tapping an item records telemetry,
 * then either launches an external link or app through the view model or pushes a web page.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Extension;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Impl;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Raldetia.Employee.Mobile.Forms.Converters;
using Raldetia.Employee.Mobile.Forms.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Toolbox.Portable.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeDetailsPage : ContentPage
	{
		private readonly ISettingsService _settingsService;
		private ContentCategoryElementRequestDataTemplateSelector ElementTemplateSelector;
		/// <summary>
		/// Set only when a sync starts. It stays null otherwise, and OnAppearing treats null as a
		/// download that is already finished.
		/// </summary>
		private Task fileDownloadSyncTask;

		private HomePageViewModel ViewModel { get; set; }

		public HomeDetailsPage()
		{
			InitializeComponent();
			_settingsService = ServiceContainer.Resolve<ISettingsService>();
			ViewModel = new HomePageViewModel();
			CheckSync();
		}

		private void CheckSync()
		{
			// No task is created when data is already updated or there is no connection; only the
			// progress panel is hidden.
			if (_settingsService.DataUpdated || !CrossConnectivity.Current.IsConnected)
			{
				HideProgressLayout();
				return;
			}
			ViewModel.IsSyncing = true;
			ProgressLayout.IsVisible = true;
			ProgressLabel.Text = "Syncing Data";
			ProgressCounter.IsVisible = false;
			// The download runs on a thread-pool thread, so all UI changes after it are posted
			// back with BeginInvokeOnMainThread. The progress handler is removed once the awaited
			// download returns.
			fileDownloadSyncTask = Task.Run(async () =>
			{
				var fileDownloadService = ServiceContainer.Resolve<IFileDownloadService>();
				fileDownloadService.OnProgressChanged += OnProgressChanged;
				await fileDownloadService.FileDownload(AppConstants.AppSyncUrl);
				fileDownloadService.OnProgressChanged -= OnProgressChanged;
				Device.BeginInvokeOnMainThread(() =>
				{
					HideProgressLayout();
					// This clears the busy flag that OnAppearing sets on the master page's view
					// model while a sync is running.
					ViewModel.IsSyncing = false;
					((ContentCategoryListViewModel)((Xamarin.Forms.Application.Current.MainPage as MasterDetailPage).Master.BindingContext)).IsBusy = false;
					// When the main page has no binding context, nothing more is done. Otherwise
					// its context is cast and its InitAsync is started without being awaited.
					if(Xamarin.Forms.Application.Current.MainPage.BindingContext == null)
					{
						return;
					}
					((ContentCategoryListViewModel)(Xamarin.Forms.Application.Current.MainPage.BindingContext)).InitAsync();
				});
			});
		}

		private void HideProgressLayout()
		{
			ProgressLayout.IsVisible = false;
			ProgressCounter.IsVisible = false;
		}

		private void OnProgressChanged(object sender, FileDownloadService.ProgressEventArgs progress)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				ProgressLabel.Text = progress.Message;
				// A Count of -1 hides the counter and empties its text. For example, a Count of
				// 512 and a Total of 2048 show both sizes formatted by FileSizeFormatter, joined
				// by " / ".
				ProgressCounter.IsVisible = progress.Count != -1;
				ProgressCounter.Text = progress.Count != -1 ? $"{FileSizeFormatter.FormatSize(progress.Count)} / {FileSizeFormatter.FormatSize(progress.Total)}" : "";
			});
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Awaiting the sync task, or a completed task when there is none, means initialisation
			// only runs after the download has returned.
			await (fileDownloadSyncTask ?? Task.CompletedTask);
			// On later appearances the view model is already the binding context, so data is only
			// reloaded and the bindings below are not set up again.
			if (BindingContext is HomePageViewModel)
			{
				await ViewModel.InitAsync();
				return;
			}

			if (ViewModel.IsSyncing)
			{
				((ContentCategoryListViewModel)((Xamarin.Forms.Application.Current.MainPage as MasterDetailPage).Master.BindingContext)).IsBusy = true;
			}

			ElementTemplateSelector = new ContentCategoryElementRequestDataTemplateSelector(this);
			await ViewModel.InitAsync();
			BindingContext = ViewModel;

			homePage.Title = ViewModel.GetTitle();

			FavouritesList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModel.GroupedList));
			FavouritesList.SetBinding(ListView.RefreshCommandProperty, nameof(ViewModel.RefreshCommand));
			FavouritesList.SetBinding(ListView.IsRefreshingProperty, nameof(ViewModel.IsBusy), BindingMode.OneWay);
			// Favourites show only outside search mode because of the inverse converter. The
			// search list below binds the same property without it, so the two lists swap
			// visibility.
			FavouritesList.SetBinding(IsVisibleProperty, nameof(ViewModel.SearchMode), BindingMode.OneWay, new InverseBoolConverter());
			FavouritesList.ItemTemplate = ElementTemplateSelector;

			SearchList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModel.SearchRequests));
			SearchList.SetBinding(ListView.RefreshCommandProperty, nameof(ViewModel.RefreshCommand));
			SearchList.SetBinding(ListView.IsRefreshingProperty, nameof(ViewModel.IsBusy), BindingMode.OneWay);
			SearchList.SetBinding(IsVisibleProperty, nameof(ViewModel.SearchMode));
			SearchList.ItemTemplate = ElementTemplateSelector;

			SearchEntry.SetBinding(Entry.TextProperty, nameof(ViewModel.SearchText));
			ClearButton.SetBinding(Button.CommandProperty, nameof(ViewModel.ClearSearchCommand));
		}

		private async void Text_Completed(object sender, TextChangedEventArgs e)
		{
			// Every text change runs a new search with the entry's new text.
			ViewModel.Search(e.NewTextValue);
		}

		private async void elementlistView_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Each tapped item must be a ContentCategoryElementRequest, or this cast throws.
			var item = ((ContentCategoryElementRequest)e.Item).ContentCategoryElement;
			Telemetry.Track(item, ViewModel.Country, ViewModel.Personae);
			// "ExternalLink" launches the link with no app link, and "ExternalAppLink" passes
			// both. Any other link type opens inside a WebPage, animated according to settings.
			switch (item.LinkType)
			{
				case "ExternalLink":
					await ViewModel.LaunchApp(item.Link, null);
					break;
				case "ExternalAppLink":
					await ViewModel.LaunchApp(item.Link, item.AppLink);
					break;
				default:
					await Navigation.PushAsync(new WebPage(item), _settingsService.AnimationPageTransitions);
					break;
			}
		}
	}
}
