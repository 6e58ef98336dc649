/*
 * Reads the active network through ConnectivityManager and the Wi-Fi name through WifiManager.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeZo.Droid.CheckNetworkConnection_Android))]
namespace WelmeZo.Droid
{
    // Tells whether the phone is on a Wi-Fi network (multiplayer needs one) and that network's name.
    public class CheckNetworkConnection_Android : ICheckNetworkConnection
    {
        public bool IsAdHocWiFiNetworkAvailable(out NetworkStatus status)
        {
            var connectivity = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var network = connectivity.ActiveNetworkInfo;
            // No active network, or one not yet connected, counts as not reachable, and any other
            // connected network than Wi-Fi counts as carrier data; only Wi-Fi returns true.
            if (network == null || !network.IsConnected)
                status = NetworkStatus.NotReachable;
            else if (network.Type == ConnectivityType.Wifi)
                status = NetworkStatus.ReachableViaWiFiNetwork;
            else
                status = NetworkStatus.ReachableViaCarrierDataNetwork;
            return status == NetworkStatus.ReachableViaWiFiNetwork;
        }

        public string GetSSID()
        {
            var wifi = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            // Android reports the name in double quotes, which are trimmed off; with Wi-Fi off the
            // result is an empty string.
            return wifi.IsWifiEnabled ? wifi.ConnectionInfo.SSID.Trim('"') : "";
        }
    }
}
