namespace Sydenor.UI.Login
{
    /// <summary>
    /// The welcome on phones: the column takes the screen's width.
    /// </summary>
    public class WelcomeScreenMobile : WelcomeScreenBase
    {
        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            LayoutColumn(Width - 40);
        }
    }
}
