using PeldaRia.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace Sydenor.UI.WebBrowser
{
	/// <summary>
	/// Shows a browser's output as a raw image with pointer input and the OS cursor.
	/// </summary>
	public class WebView<BrowserType> : UIRawImage where BrowserType : Browser
	{
		protected BrowserType browser;

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();

			this.browser = this.AddComponent<BrowserType>();
			this.browser.EnableInput = true;
			// The browser texture can change, so the image re-reads it on every update.
			this.browser.onTextureUpdated += this.OnTextureUpdated;
			this.browser.UIHandler = this.AddComponent<PointerUIGUI>();
			this.AddComponent<CursorRendererOS>();
		}

		public string Url
		{
			get => this.browser.Url;
			set => this.browser.Url = value;
		}

		protected void OnTextureUpdated()
		{
			this.Texture = this.browser.Texture;
		}
    }
}
