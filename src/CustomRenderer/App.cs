/*
 * Starts the app with one page holding a HybridWebView that loads the local game address.
 */
using Xamarin.Forms;

namespace CustomRenderer
{
    public class App : Application
    {
        public const string GameUri = "http://localhost:8080/";

        public App()
        {
            MainPage = new ContentPage { Content = new HybridWebView { Uri = GameUri } };
        }
    }
}
