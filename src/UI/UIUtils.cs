using PeldaRia.UI;
using PeldaRia.UI.Util;
using Sydenor.UI.Dialog;
using Sydenor.Backend.Settings;
using UnityEngine;

namespace Sydenor.UI
{
    public static class UIUtils
    {
        public enum ScreenOrientation
        {
            Portrait,
            Landscape
        }

        public static float DefaultHeight => ScreenHeight(ScreenOrientation.Landscape);

        public static float PortraitHeight => ScreenHeight(ScreenOrientation.Portrait);

        /// <summary>
        /// Reference heights the UI is designed against; any platform other than phone uses the
        /// tablet values.
        /// </summary>
        public static float ScreenHeight(ScreenOrientation orientation)
        {
            switch (UIScreenUtil.Platform())
            {
                case UIScreenUtil.DevicePlatform.Phone:
                    return orientation == ScreenOrientation.Landscape ? 576 : 667;
                case UIScreenUtil.DevicePlatform.Tablet:
                    return orientation == ScreenOrientation.Landscape ? 768 : 1024;
                default:
                    return orientation == ScreenOrientation.Landscape ? 768 : 1024;
            }
        }

        /// <summary>
        /// Scale is the screen height over the landscape reference height times globalUIScale; for
        /// example, 1152 pixels on a phone gives 1152 / 576 * 1 = 2.
        /// </summary>
        public static float GetScale(float globalUIScale)
        {
            float scale = Screen.height / DefaultHeight * globalUIScale;
            return scale;
        }

        public static string GetAvatarUrl(int userId)
        {
            return $"{AppConfig.CdnUrl}/useravatar/{userId}/avatar_mobile.jpg";
        }

        /// <summary>
        /// Method to set image size to fill UI element depending aspect ratios
        /// </summary>
        /// <param name="image"></param>
        /// <param name="targetWidth"> This is Width of related UI element</param>
        /// <param name="targetHeight"> This is Height of related UI element</param>
        public static void SetImageSizeToFill(UIRawImage image, float targetWidth, float targetHeight)
        {
            // Precondition: the texture is set and has a nonzero height.
            float imageWidth = image.Texture.width;
            float imageHeight = image.Texture.height;
            float imageAspectRatio = imageWidth / imageHeight;
            float targetAspectRatio = targetWidth / targetHeight;

            // Cover-fit: one dimension matches the target and the other overflows. For a 200x100
            // image in a 100x100 target, the size becomes 200x100.
            if (imageAspectRatio > targetAspectRatio)
            {
                // Image is wider than target, scale to fit height of target UI element so width may exceed the UI element
                image.Size = new Vector2(targetHeight * imageAspectRatio, targetHeight);
            }
            else
            {
                // Image is taller than target, scale to fit width of target UI element so height may exceed the UI element
                image.Size = new Vector2(targetWidth, targetWidth / imageAspectRatio);
            }
        }

        /// <summary>
        /// Only iOS phones shift content right by the safe-area inset; everywhere else it is 0.
        /// </summary>
        public static float GetSafeLeftOffset()
        {
            return UIScreenUtil.Platform() == UIScreenUtil.DevicePlatform.Phone && PeldaRia.BuildConfig.IsIOs ? Screen.safeArea.position.x : 0;
        }

        public static void NavigateUrlOrShowDialog(string url, DialogsView dialogsView)
        {
            if (AppConfig.CanUseExternalBrowser)
            {
                OpenUrl(url);
            }
            else
            {
                // Without a dialogs view and with no external browser allowed, nothing happens.
                if (dialogsView == null)
                    return;

                var dialog = dialogsView.ShowDialog<EmptyInfoDialog>();
                dialog.TitleText = I18n.Settings.Get("generalMoreInfoDialogTitle");
                dialog.DescriptionText = I18n.Settings.Get("devicesMoreInfoVisitWebDialogText", "\"" + url + "\"");
            }
        }

        // Inside Sydenor.UI the name UIUtils means this class, so the drawing helpers of
        // PeldaRia.Utils.UIUtils that the UI calls are forwarded here.

        public static Sprite CreateSprite(float width, float height, Vector4 cornerRadius, float borderWidth = 0) =>
            PeldaRia.Utils.UIUtils.CreateSprite(width, height, cornerRadius, borderWidth);

        public static Sprite CreateSprite(Texture2D texture) => PeldaRia.Utils.UIUtils.CreateSprite(texture);

        /// <summary>
        /// Null when data is not a PNG or JPEG picture.
        /// </summary>
        public static Sprite CreateSprite(byte[] data) => PeldaRia.Utils.UIUtils.CreateSprite(data);

        /// <summary>
        /// Null when data is not a PNG or JPEG picture.
        /// </summary>
        public static Texture2D CreateTexture(byte[] data) => PeldaRia.Utils.UIUtils.CreateTexture(data);

        public static Texture2D CreateTexture2D(int width, int height, Vector4 cornerRadius) =>
            PeldaRia.Utils.UIUtils.CreateTexture2D(width, height, cornerRadius);

        /// <summary>
        /// Open a web page in the default web browser.
        /// </summary>
        /// <param name="url"></param>
        public static void OpenUrl(string url)
        {
            // https://docs.unity3d.com/ScriptReference/Application.OpenURL.html
            // This method opens the actual browser (on iOS and Android it's Safari/Chrome, on PC it's default browser, etc.) 
            Application.OpenURL(url);
        }
    }
}
