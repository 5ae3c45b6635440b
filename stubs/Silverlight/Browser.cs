// A plain stand-in for Silverlight's System.Windows.Browser: there is no browser,
// so the page asked to open an address writes it on standard output.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public void Navigate(Uri navigateToUri)
        {
            Console.WriteLine(navigateToUri);
        }
    }
}
