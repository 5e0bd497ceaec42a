/*
 * Subclasses WebView2CompatBrowser without adding any behaviour of its own.
 */
using ECMCommander;
using ECMCommander.Interfaces;
 
namespace ECMCommander.Controls
{
	public class WebBrowserX : WebView2CompatBrowser
	{
		/// <summary>
		/// Only calls the parameterless base constructor.
		/// </summary>
		public WebBrowserX() : base()
		{
		}
	}
}
