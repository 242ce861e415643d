/*
 * Wraps Google Play Services fused location for the Android side. GetLocation builds and connects
 * a GoogleApiClient, and the OnConnected callback then subscribes this object to high-accuracy
 * updates. Each update lands in OnLocationChanged, which caches it in LastLocation and raises
 * LocationUpdated. The static Instance points at the most recently constructed object, so other
 * code can reach the running listener. StopManager unsubscribes through the same client field, so
 * it relies on GetLocation having created one.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Service.Wallpaper;
using Android.Util;
using System;

namespace CustomRenderer.Droid
{
    public class GameService : Java.Lang.Object,
        GoogleApiClient.IConnectionCallbacks,
        GoogleApiClient.IOnConnectionFailedListener,
        ILocationListener
    {
        //Delegate - Event Handler
        public delegate void LocationUpdatedDelegate(Android.Locations.Location loc);
        /// <summary>
        /// Raised from OnLocationChanged on every fix, after LastLocation has been updated.
        /// </summary>
        public event LocationUpdatedDelegate LocationUpdated;
        // Access to this service via this variable
        public static GameService Instance { get => _gameService; set => _gameService = value; }

        public void GetLocation()
        {
            // A new client is built only when none exists or the current one is not connected, so
            // a connected client is left as it is.
            if (mGoogleApiClient == null || !mGoogleApiClient.IsConnected)
            {
                mGoogleApiClient = new GoogleApiClient.Builder(Application.Context, this, this)
                    .AddApi(LocationServices.API)
                    .Build();

                // Connect returns before the connection exists; location updates start only once
                // OnConnected runs.
                mGoogleApiClient.Connect();
            }
        }
        public static bool IsGpsEnabled()
        {
            // Any exception from the service lookup or the provider check is swallowed and
            // reported as false.
            try
            {
                LocationManager lm = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
                if (!lm.IsProviderEnabled(LocationManager.GpsProvider))
                {
                    return false;
                }

                return true;
            }
            catch { }
            return false;
        }
        public void OnConnected(Bundle connectionHint)
        {
            var locationRequest = LocationRequest.Create();
            locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
            int updateInterval = 0;
            // The interval starts at zero, so this fallback always applies and both the normal and
            // the fastest interval become 1000 ms.
            if (updateInterval == 0)
            {
                updateInterval = 1000;
            }
            locationRequest.SetInterval(updateInterval);
            locationRequest.SetFastestInterval(updateInterval);
            LocationServices.FusedLocationApi.RequestLocationUpdates(mGoogleApiClient, locationRequest, this);
        }

        public void StopManager()
        {
            LocationServices.FusedLocationApi.RemoveLocationUpdates(mGoogleApiClient, this);
        }
        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
        {
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        private GoogleApiClient mGoogleApiClient;
        private Location _lastLocation;
        public Location LastLocation { get => _lastLocation; set => _lastLocation = value; }
        static GameService _gameService = null;

        /// Handle Location manager event
        public void OnLocationChanged(Android.Locations.Location location)
        {
            // The fix is cached before the event fires, so handlers that read LastLocation see the
            // new value.
            _lastLocation = location;

            // LocationUpdated event handler
            if (LocationUpdated != null)
            {
                LocationUpdated(location);
            }
        }

        public GameService()
        {
            _gameService = this;
        }
    }
}
