/*
 * Forms view that carries only the address its web view renderer loads.
 */
namespace CustomRenderer
{
    public class HybridWebView : Xamarin.Forms.View
    {
        public string Uri { get; set; }
    }
}
