using System;
using PeldaRia.Utils;
using PeldaRia.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace Sydenor.UI.WebBrowser
{
    /// <inheritdoc />
    public class WebView : WebView<Browser>
    {
        public event EventHandler<LoadedUrlEventArgs> LoadedUrlEvent
        {
            add => this.loadedUrlEvent += value;
            remove => this.loadedUrlEvent -= value;
        }

        private WeakEvent<EventHandler<LoadedUrlEventArgs>> loadedUrlEvent;

        /// <inheritdoc />
        protected override void Initialize()
        {
            base.Initialize();

            this.AddOnloadListener();
        }

        /// <summary>
        /// SafeInvoke keeps a throwing subscriber from breaking the browser callback.
        /// </summary>
        private void OnloadUrl(LoadedUrlEventArgs e)
        {
            ExceptionUtils.SafeInvoke(this.loadedUrlEvent, new object[] { this, e }, this.log);
        }

        private void AddOnloadListener()
        {
            // Empty URLs are ignored; a relative or malformed URL would make the Uri constructor
            // throw.
            this.browser.onLoad += (node) =>
            {
                var url = (string)node["url"];

                if (!string.IsNullOrEmpty(url))
                {
                    var uri = new Uri(url);
                    this.OnloadUrl(new LoadedUrlEventArgs { Url = uri });
                }
            };

            this.browser.onNavStateChange += Browser_onNavStateChange;
        }

        private void Browser_onNavStateChange()
        {
            var urlString = this.Url;
        }
    }
}
