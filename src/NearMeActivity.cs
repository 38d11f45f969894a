using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using Debugger = System.Diagnostics.Debugger;

namespace TemplateApp
{
	[Activity(Label = "Near Me", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
	class NearMeActivity : NeedsInternetActivity, IOnMapReadyCallback
	{
		private static readonly float _deviceDensityScale = Android.App.Application.Context.Resources.DisplayMetrics.Density;

		private GoogleMap _gMap;

		public static string initialBody = "";

		private int focalLocation = -1;
		private List<LocationDetailsEventManager> locationManagers = new List<LocationDetailsEventManager>();

		private string currentBody = "";
		private View currentContentView;

		private Location selectedLocation;

		private static readonly object favoriteToggleLock = new object();

		protected override string PageTitle => "Locations";

		public override void OnBackPressed()
		{
			StaticUtilities.InSubMenu = false;
			base.OnBackPressed();
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		protected async override Task GetDataForActivity()
		{
			await DataLoader.LoadLocations().ConfigureAwait(false);
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		protected override void LoadActivityContent() // this body is only for non-data loads
		{
			// Instantiate our main layout. This is what the user will see initially.
			LinearLayout content = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.near_me_activity, null);

			// Create event manager for each location that listens for selected marker click on map
			// This event passes the location whose marker was clicked to the details view and shows it.
			locationManagers = new List<LocationDetailsEventManager>();
			// One manager per loaded location. CreateLocationEntry and MapMarkerInfoClicked look
			// the location up in this list, so a location missing from it gets no click handler.
			foreach (Location loc in LoadedData.locations)
			{
				locationManagers.Add(new LocationDetailsEventManager(loc, this));
			}

			SetContentView(content);

			// Initially just show the list of all stores
			SetLayout(initialBody);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home)
			{
				Finish();
				StaticUtilities.InSubMenu = false;
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Any of these lookups can return null, for example the favourites button after it has
			// been removed. The exception is swallowed so that teardown still finishes.
			try
			{
				// Remove button event handlers for switching between layouts in map/details views

				FindViewById<View>(Resource.Id.nearme_btn_details).Click -= GotoListView;
				FindViewById<View>(Resource.Id.nearme_btn_map).Click -= GotoMapView;

				if (LoadedData.locations.Count > 0)
				{
					FindViewById<View>(Resource.Id.nearme_btn_favorite).Click -= GotoFavoritesView;
				}
			}
			catch (Exception e)
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine(e);
				}
			}
		}

		private void SetUpMap()
		{
			// Disposes the map left from an earlier map view when switching back and forth between
			// list and map.
			if (_gMap != null)
			{
				// Need this when back and forth between list and map, to avoid concurrent map access.
				_gMap.Dispose();
				_gMap = null;
				GC.Collect();
			}
		}

		//maps call back while map is ready and this function set up the content
		public void OnMapReady(GoogleMap googleMap)
		{
			_gMap = googleMap;
			SetupGoogleMap();
		}

		// IOnMapReadyCallback implementation
		// This gets the GoogleMap ready,
		// it sets up event listners, and
		// provides markers for all stores.
		private void SetupGoogleMap()
		{
			try
			{
				_gMap.UiSettings.ZoomControlsEnabled = true;

				_gMap.InfoWindowClick += MapMarkerInfoClicked;

				if (StaticUtilities.LocationAccessPermissionGranted(this.ApplicationContext))
				{
					_gMap.MyLocationEnabled = true;
				}

				LatLng latLng = null;
				MarkerOptions markerOptions = null;

				LatLngBounds.Builder boundsBuilder = new LatLngBounds.Builder();

				// Get num locations and map each one
				foreach (Location l in LoadedData.locations)
				{
					// A latitude or longitude of exactly 0 is treated as "no coordinates", and the
					// store gets no marker. A store that truly lies on the equator or the prime
					// meridian is skipped as well.
					if (l.Longitude != 0 && l.Latitude != 0)
					{
						latLng = new LatLng(l.Latitude, l.Longitude);
						markerOptions = new MarkerOptions().SetPosition(latLng).SetTitle(l.LocationName).SetSnippet(l.Address1);
						_gMap.AddMarker(markerOptions);

						// With focalLocation at -1, every mapped store goes into the bounds.
						// Otherwise only the store with that id is included. The bounds are built
						// by boundsBuilder.Build() below, which throws if nothing was included. The outer
						// catch then leaves the camera unmoved, for example when every location
						// has zero coordinates.
						if ((focalLocation == -1) || (focalLocation == l.LocationId))
						{
							boundsBuilder.Include(latLng);
						}
					}
				}

				// Pan map to show all shown locations on screen.
				var displayWidth = Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
				var displayHeight = Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;

				//Second based on width based on missing map bottom margin
				var widthOffset = (int)(displayWidth * 0.12);
				//First based on height based on missing map bottom margin (approx 166 offset)
				var heightOffset = (int)((ApplicationContext.Resources.Configuration.ScreenHeightDp - 86) * _deviceDensityScale + 0.5f);

				CameraUpdate cameraUpdate;

				using (var bounds = boundsBuilder.Build())
				{
					// The bounds are fitted into a box displayWidth wide and heightOffset high,
					// padded by widthOffset.
					cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, displayWidth, heightOffset, widthOffset);
				}

				// Multiple markers. Show them all, but not too zoomed in.
				if (LoadedData.locations.Count > 1 && focalLocation == -1) // zoom to limit
				{
					_gMap.MoveCamera(cameraUpdate);

					// Fitting close-together stores can zoom in very far, so the zoom is capped at
					// MapMaximumZoomLevel.
					if (_gMap.CameraPosition.Zoom > LoadedData.MapMaximumZoomLevel)
					{
						CameraUpdate zoomCamera = CameraUpdateFactory.ZoomTo(LoadedData.MapMaximumZoomLevel);
						_gMap.MoveCamera(zoomCamera);

						if (Debugger.IsAttached)
						{
							Console.WriteLine(_gMap.CameraPosition.Zoom);
						}
					}
				}
				// One or zero markers - just zoom in.
				// Note that this also currently supports the request
				// to view a single store on the map, and zoom it in
				// if a global camera zoom-to-all has already been done.
				else
				{
					_gMap.MoveCamera(cameraUpdate);

					// A minimum zoom of exactly 2 is replaced with 15 and written back into
					// LoadedData. Later single-store views therefore also use 15.
					if (LoadedData.MapMinimumZoomLevel == 2)
					{
						LoadedData.MapMinimumZoomLevel = 15f;
					}

					CameraUpdate zoomCamera = CameraUpdateFactory.ZoomTo(LoadedData.MapMinimumZoomLevel);
					_gMap.MoveCamera(zoomCamera);
				}

				latLng?.Dispose();
				markerOptions?.Dispose();

				boundsBuilder?.Dispose();

				GC.Collect();
			}
			catch { }
		}

		protected override void RefreshButtonPressed(object sender, EventArgs e)
		{
			// Remembers the current tab so the reload reopens it. The locations are cleared so
			// that GetDataForActivity fetches them again.
			initialBody = currentBody;
			// Anything reading LoadedData.locations before the reload finishes would hit null
			// here. Only GenerateFavoritesContent checks for it.
			LoadedData.locations = null;
			base.RefreshButtonPressed(sender, e);
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		private void SetLayout(string newBody)
		{
			// clear and initialize
			currentContentView?.Dispose();
			currentContentView = null;

			GC.Collect();

			// Instantiate our main layout. This is what the user will see.
			LinearLayout content = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.near_me_activity, null);
			// Case-insensitive body names. Any value not matched below, including "list" with zero
			// locations, leaves the content area empty but still wires up the tab buttons.
			currentBody = newBody.ToLower();

			// Map View
			if (currentBody == "map")
			{
				GenerateMapContent(ref content);
			}
			// List of Stores
			else if (currentBody == "list" && LoadedData.locations.Count > 1)
			{
				GenerateListContent(ref content);
			}
			// Show single store details
			else if (currentBody == "list" && LoadedData.locations.Count == 1)
			{
				GenerateOneStoreDetailsContent(ref content);
			}
			// Show favorites (redundant but necessary view)
			else if (currentBody == "favorites")
			{
				GenerateFavoritesContent(ref content);
			}

			// Set up event handlers for switching between layouts in map/details views
			content.FindViewById<View>(Resource.Id.nearme_btn_details).Click += GotoListView;
			content.FindViewById<View>(Resource.Id.nearme_btn_details).SetBackgroundColor(LoadedData.PrimaryColor);

			content.FindViewById<View>(Resource.Id.nearme_btn_map).Click += GotoMapView;
			content.FindViewById<View>(Resource.Id.nearme_btn_map).SetBackgroundColor(LoadedData.PrimaryColor);

			// With one location or fewer, the favourites tab and its separator are removed from
			// the layout. OnDestroy checks the count before unsubscribing for the same reason.
			if (LoadedData.locations.Count > 1)
			{
				content.FindViewById<View>(Resource.Id.nearme_btn_favorite).Click += GotoFavoritesView;
				content.FindViewById<View>(Resource.Id.nearme_btn_favorite).SetBackgroundColor(LoadedData.PrimaryColor);
			}
			else
			{
				// Both views are removed from the button row. After that, FindViewById for
				// nearme_btn_favorite no longer finds them in this layout.
				content.FindViewById<LinearLayout>(Resource.Id.nearme_lay_buttonlayout).RemoveView(content.FindViewById(Resource.Id.nearme_btn_favorite));
				content.FindViewById<LinearLayout>(Resource.Id.nearme_lay_buttonlayout).RemoveView(content.FindViewById(Resource.Id.nearme_post_buttonlayout));
			}

			this.SetTheme(Resource.Style.NoBarActivityTheme);

			SetContentView(content);

			StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, RefreshButtonPressed);

			currentContentView = content;

			// After the new content view is set, any previous GoogleMap is disposed before the
			// newly added fragment's OnMapReady assigns a fresh one.
			if (currentBody == "map")
			{
				RunOnUiThread(() => {
					SetUpMap();
				});
				GC.Collect();
			}
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		private void GenerateMapContent(ref LinearLayout content)
		{
			// Add map 
			try
			{
				MapFragment mapFragment = MapFragment.NewInstance();
				mapFragment.GetMapAsync(this);

				// Replace takes off the map fragment of an earlier map view, so they do not pile up.
				FragmentManager.BeginTransaction().Replace(Resource.Id.nearme_lay_contentlayout, mapFragment, "map_fragment").Commit();
			}
			catch
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine("Failed to dispose old map");
				}
			}

			// Set icon
			content.FindViewById<ImageView>(Resource.Id.nearme_img_body_image).ApplyImageFromResource(LoadedData.ImageNearMeMapBodyTag);

			// Set title
			Title = "Locations";
		}

		private void GenerateListContent(ref LinearLayout content)
		{
			// Generate content list
			GenerateLocationListContent(content, LoadedData.locations);

			// Set icon
			content.FindViewById<ImageView>(Resource.Id.nearme_img_tab_details).ApplyImageFromResource(LoadedData.ImageNearMeDetailsBodyTag);

			Title = "Locations";
		}

		private void GenerateOneStoreDetailsContent(ref LinearLayout content)
		{
			// Get view
			var detailsView = GetStoreDetailsView(LoadedData.locations[0], true);

			// Set up child store feature navigation
			selectedLocation = LoadedData.locations[0];


			// Set icon
			content.FindViewById<ImageView>(Resource.Id.nearme_img_tab_details).ApplyImageFromResource(LoadedData.ImageNearMeDetailsBodyTag);

			// Add list layout
			content.FindViewById<LinearLayout>(Resource.Id.nearme_lay_contentlayout).AddView(detailsView);
		}

		private void GenerateFavoritesContent(ref LinearLayout content)
		{
			// Generate content list
			List<Location> favoriteLocations = new List<Location>();

			if (LoadedData.locations != null)
			{
				for (int i = 0; i < LoadedData.locations.Count; i++)
				{
					if (LoadedData.favoriteLocations.ContainsKey(LoadedData.locations[i].LocationId))
					{
						favoriteLocations.Add(LoadedData.locations[i]);
					}
				}
			}

			if (favoriteLocations.Count > 0)
			{
				GenerateLocationListContent(content, favoriteLocations);
			}
			else
			{
				GenerateNoFavoritesViewContent(content);
			}

			// Set icon
			content.FindViewById<ImageView>(Resource.Id.nearme_img_tab_favorites).ApplyImageFromResource(LoadedData.ImageNearMeFavoritesBodyTag);

			Title = "Locations";
		}

		private void ToggleFavoriteLocation(Location location)
		{
			// The stored row is the source of truth here. An existing row is deleted; otherwise a
			// new row is inserted for the current account.
			FavoriteLocation favorite = FavoriteLocationRepository.GetFavoriteLocation(location.LocationId);

			if (favorite != null)
			{
				FavoriteLocationRepository.DeleteFavoriteLocation(favorite);
			}
			else
			{
				FavoriteLocationRepository.InsertFavoriteLocation(
					new FavoriteLocation
					{
						accountId = StaticUtilities.StaticAccountIdInt,
						locationId = location.LocationId
					});
			}
		}

		private LinearLayout GetStoreDetailsView(Location location, bool oneStore = false)
		{
			// Add static location detail layout
			LinearLayout locationDetailsLayout = (LinearLayout)LayoutInflater.From(ApplicationContext).Inflate(Resource.Layout.near_me_store_details_layout, null);
			TextView locationDetailsAddressMain = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_address);
			TextView locationDetailsPhone = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone);
			TextView locationDeatilsFeatures = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_features);
			TextView locationDeatilsInStore = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_specials);
			TextView locationDeatilsDeals = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_services);
			TextView locationDetailsClose = locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_close);

			// Set title

			locationDetailsLayout.FindViewById<TextView>(Resource.Id.nearme_post_storename).Text = location.LocationName;
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.nearme_post_storename).SetBackgroundColor(LoadedData.GradientStartColor);
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.nearme_post_storename).SetTextColor(LoadedData.LocationDetailsTitleColor);

			// set basic location data
			locationDetailsAddressMain.Text = location.Address1 ?? "";

			if (!string.IsNullOrEmpty(location.Address2))
			{
				locationDetailsAddressMain.Text += $"\n{location.Address2}";
				// A two-line address is shrunk to 75% of its current size so that it fits the same
				// box. TextSize reads pixels, so it is set back in pixels.
				locationDetailsAddressMain.SetTextSize(Android.Util.ComplexUnitType.Px, locationDetailsAddressMain.TextSize * .75f);
			}

			if (!string.IsNullOrEmpty(location.LocationPhone))
			{
				locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone).Text = location.LocationPhone.FormatAsPhoneNumber();
			}
			else
			{
				locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone).Text = "---";
			}

			// Apply gradient backgrounds to text boxes.
			List<TextView> displayFields = new List<TextView>();

			// The gradient is handed out only to the fields that stay visible, so the colour steps
			// match the shown rows.
			if (string.IsNullOrEmpty(locationDetailsAddressMain.Text))
			{
				locationDetailsAddressMain.Visibility = ViewStates.Gone;
			}
			else
			{
				displayFields.Add(locationDetailsAddressMain);
			}

			if (string.IsNullOrEmpty(locationDetailsPhone.Text))
			{
				locationDetailsPhone.Visibility = ViewStates.Gone;
			}
			else
			{
				displayFields.Add(locationDetailsPhone);
			}

			displayFields.Add(locationDeatilsFeatures);

			if (LoadedData.HasMoon("in-store"))
			{
				displayFields.Add(locationDeatilsInStore);
			}
			else
			{
				locationDeatilsInStore.Visibility = ViewStates.Gone;
			}

			if (LoadedData.HasMoon("coupons"))
			{
				displayFields.Add(locationDeatilsDeals);
			}
			else
			{
				locationDeatilsDeals.Visibility = ViewStates.Gone;
			}

			if (!oneStore)
			{
				displayFields.Add(locationDetailsClose);
			}
			else
			{
				locationDetailsClose.Visibility = ViewStates.Gone;
			}

			// displayFields is indexed by gradientList's count, so GenerateGradientList is
			// expected to return exactly the requested number of colours.
			List<Color> gradientList = StaticUtilities.GenerateGradientList(displayFields.Count);
			for (int i = 0; i < gradientList.Count; i++)
			{
				displayFields[i].SetBackgroundColor(gradientList[i]);

				if (LoadedData.ShowBorderAroundGradient)
				{
					int _padLeft = Convert.ToInt32(1 * LoadedData.ScaleAdjustmentRatio * Android.App.Application.Context.Resources.DisplayMetrics.Density);
					// The first row gets a 2-unit top pad and the last row a 2-unit bottom pad.
					// Inner edges get 1, so the rows together draw an even outer border.
					int _padTop = Convert.ToInt32((i > 0 ? 1 : 2) * LoadedData.ScaleAdjustmentRatio * Android.App.Application.Context.Resources.DisplayMetrics.Density);
					int _padRight = Convert.ToInt32(1 * LoadedData.ScaleAdjustmentRatio * Android.App.Application.Context.Resources.DisplayMetrics.Density);
					int _padBottom = Convert.ToInt32((i < gradientList.Count - 1 ? 1 : 2) * LoadedData.ScaleAdjustmentRatio * Android.App.Application.Context.Resources.DisplayMetrics.Density);
					((displayFields[i].Parent) as LinearLayout).SetPadding(_padLeft, _padTop, _padRight, _padBottom);
				}

				displayFields[i].SetTextColor(LoadedData.GradientTextColor);
			}

			// Add Clickability to fields.

			// make "back to store list" field clickable.
			if (!oneStore)
			{
				locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_close).Clickable = true;
			}

			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_address).Clickable = true;
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_address).Click += ShowSelectedLocationInMap;

			// Local Deals
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_specials).Click += ShowStoreDeals;
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_services).Click += ShowStoreCoupons;

			// Phone link
			if (!string.IsNullOrEmpty(location.LocationPhone))
			{
				locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone).Clickable = true;
				CallConfirmDialogEventManager phoneCallEvent = new CallConfirmDialogEventManager(location, this);
				locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone).Click += phoneCallEvent.ShowDialog;
			}

			// Store features
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_features).Clickable = true;
			locationDetailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_features).Click += ShowStoreFeatures;

			// Display store image, falling back to the brand logo.
			ImageView locationDetailsImage = (ImageView)locationDetailsLayout.FindViewById(Resource.Id.near_me_details_image);

			if (!string.IsNullOrEmpty(location.StoreImagePath))
			{
				locationDetailsImage.SetAdjustViewBounds(true);
				locationDetailsImage.ApplyCrmDocumentImage(location.StoreImagePath, true);
			}
			else if (!string.IsNullOrEmpty(location.BrandLogoPath))
			{
				locationDetailsImage.SetAdjustViewBounds(false);

				// The logo is scaled relative to a 2340 px tall screen at 512 px. For example, a
				// 1170 px tall screen gives 256 px.
				int sizeInPx = Convert.ToInt32(Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels / 2340f * 512f);

				locationDetailsImage.ApplyCrmDocumentImage(location.BrandLogoPath, true, sizeInPx, sizeInPx);
			}
			else
			{
				locationDetailsImage.SetAdjustViewBounds(true);
				locationDetailsImage.ApplyImageFromResource(LoadedData.ImageNearMeLocationNoImageTag);
			}

			return locationDetailsLayout;
		}

		private View CreateLocationEntry(Location location)
		{
			// Assign local layout variables
			View locationContentLayout;

			if (LoadedData.AlternateLocationListStyle)
			{
				locationContentLayout = LayoutInflater.From(ApplicationContext).Inflate(Resource.Layout.near_me_list_entry_alt, null, false);
			}
			else
			{
				locationContentLayout = LayoutInflater.From(ApplicationContext).Inflate(Resource.Layout.near_me_list_entry, null, false);
			}

			// Apply the background gradient, if configured.
			if (LoadedData.LocationListElementGradient)
			{
				locationContentLayout.SetBackgroundResource(Resource.Drawable.listoption);
			}

			locationContentLayout.FindViewById<TextView>(Resource.Id.near_me_entry_name).Text = location.LocationName;

			if (LoadedData.AlternateLocationListStyle)
			{
				// The alternate style shows the street on one line, then "City, State" on the
				// next. Null parts become empty text.
				locationContentLayout.FindViewById<TextView>(Resource.Id.near_me_entry_address).Text = location.Address1 + "\n" +
																										location.City + ", " + location.State;
			}
			else
			{
				locationContentLayout.FindViewById<TextView>(Resource.Id.near_me_entry_address).Text = location.Address1 ?? "";
			}

			locationContentLayout.FindViewById<TextView>(Resource.Id.near_me_entry_address).SetTextColor(LoadedData.LocationListTextColor);
			locationContentLayout.FindViewById<TextView>(Resource.Id.near_me_entry_name).SetTextColor(LoadedData.LocationListTextColor);

			ImageView favoriteToggleButton = locationContentLayout.FindViewById<ImageView>(Resource.Id.near_me_entry_image_favorite);
			ImageView logoImageView = locationContentLayout.FindViewById<ImageView>(Resource.Id.near_me_entry_image_store);

			if (!string.IsNullOrEmpty(location.BrandLogoPath))
			{
				try
				{
					logoImageView.ApplyCrmDocumentImage(location.BrandLogoPath, true);
				}
				catch (Exception e)
				{
					if (Debugger.IsAttached)
					{
						Console.WriteLine(e);
					}
				}
			}
			else
			{
				logoImageView.ApplyImageFromResource(LoadedData.ImageNearMeLocationBrandLogoTag);
			}

			// Set on click to event manager.
			foreach (LocationDetailsEventManager manager in locationManagers)
			{
				// Matched by reference, so only the same Location objects that the managers were
				// built from get a click handler.
				if (manager.location == location)
				{
					locationContentLayout.Clickable = true;
					locationContentLayout.Click += manager.ShowLocationDetailsDialog;
				}
			}

			// Favorites button
			favoriteToggleButton.ApplyImageFromResource(LoadedData.favoriteLocations.ContainsKey(location.LocationId) ? Resource.Drawable.favorite_icon_on : Resource.Drawable.favorite_icon_off);
			favoriteToggleButton.Clickable = true;
			// The in-memory dictionary is flipped first, so the icon changes at once. The database
			// write runs afterwards on a background thread. ToggleFavoriteLocation decides insert
			// or delete from what is stored, not from the dictionary, so the two stay in step only
			// while every toggle reaches the database.
			favoriteToggleButton.Click += (sender, e) => {
				// Present UI response immediately
				if (LoadedData.favoriteLocations.ContainsKey(location.LocationId))
				{
					LoadedData.favoriteLocations.Remove(location.LocationId);
				}
				else
				{
					LoadedData.favoriteLocations.Add(
						location.LocationId,
						new FavoriteLocation { locationId = location.LocationId, accountId = StaticUtilities.StaticAccountIdInt });
				}

				favoriteToggleButton.ApplyImageFromResource(LoadedData.favoriteLocations.ContainsKey(location.LocationId) ? Resource.Drawable.favorite_icon_on : Resource.Drawable.favorite_icon_off);
				favoriteToggleButton.Invalidate();
				favoriteToggleButton.PostInvalidate();

				// Update locally stored preferrences
				new System.Threading.Thread(new System.Threading.ThreadStart(() =>
				{
					// This runs off the UI thread. Two quick taps start two threads; the lock lets
					// only one read and write the stored row at a time, so each tap toggles it once.
					lock (favoriteToggleLock)
					{
						ToggleFavoriteLocation(location);
					}
				})).Start();
			};

			return locationContentLayout;
		}

		private void GenerateNoFavoritesViewContent(View content)
		{
			View noFavoritesView = LayoutInflater.Inflate(Resource.Layout.near_me_favorites_content_none, null);
			content.FindViewById<LinearLayout>(Resource.Id.nearme_lay_contentlayout).AddView(noFavoritesView);
		}

		private void GenerateLocationListContent(View content, List<Location> pLocations)
		{
			View listLayout = LayoutInflater.Inflate(Resource.Layout.near_me_list, null);
			LinearLayout listContentLayout = listLayout.FindViewById<LinearLayout>(Resource.Id.near_me_lay_store_list_contents_two);
			listContentLayout.SetBackgroundColor(LoadedData.LocationListBackgroundColor);
			content.FindViewById<LinearLayout>(Resource.Id.nearme_lay_contentlayout).AddView(listLayout);

			if (pLocations != null)
			{
				for (int i = 0; i < pLocations.Count; i++)
				{
					listContentLayout.AddView(CreateLocationEntry(pLocations[i]));
					// A divider goes between entries only, never after the last one.
					if (i + 1 < pLocations.Count && LoadedData.LocationListUseDividers)
					{
						using (
							View divider = Android.Views.LayoutInflater.From(this.ApplicationContext).Inflate(Resource.Layout.divider, null, false))
						{
							listContentLayout.AddView(divider);
						}
					}
				}
			}
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		private void GotoListView(object sender, EventArgs e)
		{
			SetLayout("list");
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		private void GotoMapView(object sender, EventArgs e)
		{
			// A map opened from the tab always fits all stores, never a single focal one.
			focalLocation = -1;
			SetLayout("map");
		}

		// LayoutInflater.Inflate is deprecated, and will be replaced on an android api increase.
		[Obsolete]
		private void GotoFavoritesView(object sender, EventArgs e)
		{
			SetLayout("favorites");
		}

		private void ShowSelectedLocationInMap(object sender, EventArgs e)
		{
			// Each part of the address is escaped, so a "#" or "&" stays in the query, and the
			// parts are joined with %20. The geo: query with 0,0 asks the maps app to search by
			// address.
			Android.Net.Uri gmapIntentUri = Android.Net.Uri.Parse("geo:0,0?q=" +
				System.Uri.EscapeDataString(selectedLocation.Address1 ?? "") + "%20" +
				System.Uri.EscapeDataString(selectedLocation.City ?? "") + ",%20" +
				System.Uri.EscapeDataString(selectedLocation.State ?? ""));

			using (Intent mapIntent = new Intent(Intent.ActionView, gmapIntentUri))
			{
				StartActivity(mapIntent);
			}
		}

		private void ShowDialPhoneDialog(object sender, EventArgs e)
		{
		}

		private void DialSelectedLocationPhone(object sender, EventArgs e)
		{
			try
			{
				Xamarin.Essentials.PhoneDialer.Open(selectedLocation.LocationPhone);
			}
			catch
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine("Failed to open phone dialer");
				}
			}
		}

		private void ShowStoreFeatures(object sender, EventArgs e)
		{
			using (Intent intent = new Intent(this, typeof(StoreFeaturesActivity)))
			{
				Bundle bun = new Bundle();
				bun.PutString("location", JsonConvert.SerializeObject(selectedLocation));
				intent.PutExtras(bun);
				StartActivity(intent);
			}
		}

		private void ClearDetailsDialog(object sender, EventArgs e)
		{
			LinearLayout parentLayout = (LinearLayout)((View)sender).Parent;

			try
			{
				parentLayout.FindViewById<TextView>(Resource.Id.near_me_details_address).Click -= ShowSelectedLocationInMap;
				parentLayout.FindViewById<TextView>(Resource.Id.near_me_details_phone).Click -= ShowDialPhoneDialog;
				parentLayout.FindViewById<TextView>(Resource.Id.near_me_details_features).Click -= ShowStoreFeatures;
				parentLayout.FindViewById<TextView>(Resource.Id.near_me_details_close).Click -= ClearDetailsDialog;
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached)
				{
					Console.WriteLine(ex);
				}
			}

			selectedLocation = null;
		}

		private void ShowStoreDeals(object sender, EventArgs e)
		{
			// The tab is chosen by setting a static on DealsCouponsActivity before the start. The
			// value persists until it is set again.
			DealsCouponsActivity.initialBody = "promos";
			ShowStorePromotions();
		}

		private void ShowStoreCoupons(object sender, EventArgs e)
		{
			DealsCouponsActivity.initialBody = "coupons";
			ShowStorePromotions();
		}

		private void ShowStorePromotions()
		{
			using (Intent intent = new Intent(this, typeof(StoreDealsCouponsActivity)))
			{
				// NewTask is added because the intent is started from the activity on behalf of a
				// dialog button.
				intent.AddFlags(ActivityFlags.NewTask);
				Bundle bun = new Bundle();
				bun.PutString("locationId", selectedLocation.LocationId.ToString());

				intent.PutExtras(bun);

				StartActivity(intent);
			}
		}

		//called when an info window is clicked
		//iterates through the managers to check if the marker that was clicked matches
		//and if so, uses the location manager's show method to display its details
		private void MapMarkerInfoClicked(object sender, GoogleMap.InfoWindowClickEventArgs e)
		{
			Marker marker = e.Marker;

			foreach (LocationDetailsEventManager manager in locationManagers)
			{
				// Markers carry no location id, so a marker is matched back to its location by
				// name and first address line. Two locations sharing both values will each open a
				// details dialog. A location with a null Address1 fails to match if the marker
				// snippet comes back as an empty string.
				if (manager.location.LocationName == marker.Title && manager.location.Address1 == marker.Snippet)
				{
					manager.ShowLocationDetailsDialog(sender, e);
				}
			}
		}

		private class CallConfirmDialogEventManager
		{
			Location location;
			NearMeActivity context;

			Android.App.Dialog diag;
			View layout;

			public CallConfirmDialogEventManager(Location pLocation, NearMeActivity pContext)
			{
				location = pLocation;
				context = pContext;
			}

			public void ShowDialog(object sender, EventArgs e)
			{
				using (AlertDialog.Builder builder = new AlertDialog.Builder(context))
				{
					layout = (LinearLayout)context.LayoutInflater.Inflate(Resource.Layout.dial_confirmation_dialog, null);

					// Dials selectedLocation, not this.location. The two agree only while the
					// details dialog that set selectedLocation is current.
					layout.FindViewById<Button>(Resource.Id.dial_confirmation_call_button).Click += context.DialSelectedLocationPhone;

					if (!string.IsNullOrEmpty(location.LocationPhone))
					{
						layout.FindViewById<TextView>(Resource.Id.dial_confirmation_phone_text).Text = location.LocationPhone.FormatAsPhoneNumber();
					}

					layout.FindViewById<Button>(Resource.Id.dial_confirmation_dismiss_button).Click += DismissDialog;

					builder.SetView(layout.AdjustForScreen());

					diag = builder.Create();
					diag.Show();
				}
			}

			public void DismissDialog(object sender, EventArgs e)
			{
				// Only this handler is detached. The call button handler stays attached to the
				// inflated layout.
				layout.FindViewById<Button>(Resource.Id.dial_confirmation_dismiss_button).Click -= DismissDialog;
				diag.Dismiss();
			}
		}

		private class LocationDetailsEventManager
		{
			public Location location;
			NearMeActivity context;

			Android.App.Dialog diag;
			View detailsLayout;

			public LocationDetailsEventManager(Location pLocation, NearMeActivity pContext)
			{
				location = pLocation;
				context = pContext;
			}

			public void ShowLocationDetailsDialog(object sender, EventArgs e)
			{
				using (AlertDialog.Builder builder = new AlertDialog.Builder(context))
				{
					// Set add store features view as view for this dialog
					detailsLayout = context.GetStoreDetailsView(location);
					builder.SetView(detailsLayout.AdjustForScreen());

					// Set before the dialog is shown, because the address, features, deals and
					// coupons handlers all read selectedLocation rather than the location they
					// were built for.
					context.selectedLocation = location;

					// Create and show
					diag = builder.Create();

					ImageView locationImage = detailsLayout.FindViewById<ImageView>(Resource.Id.near_me_details_image);
					// The image is applied again and its padding removed, on top of what
					// GetStoreDetailsView already set.
					if (!string.IsNullOrEmpty(location.StoreImagePath))
					{
						locationImage.ApplyCrmDocumentImage(location.StoreImagePath, true);
						locationImage.SetPadding(0, 0, 0, 0);
					}

					// Clear everything out
					detailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_close).Click += context.ClearDetailsDialog;
					detailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_close).Click += DismissDialog;

					// Tapping the address registers ShowSelectedLocationInMap first, in
					// GetStoreDetailsView, and only then these handlers. Handlers run in the order
					// they were added, so the maps intent reads selectedLocation before
					// ClearDetailsDialog sets it to null.
					detailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_address).Click += context.ClearDetailsDialog;
					detailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_address).Click += DismissDialog;

					diag.Show();
				}
			}

			public void DismissDialog(object sender, EventArgs e)
			{
				// Only this handler is detached here. ClearDetailsDialog, subscribed alongside it,
				// detaches its own.
				detailsLayout.FindViewById<TextView>(Resource.Id.near_me_details_close).Click -= DismissDialog;

				diag?.Dismiss();
			}
		}
	}
}
