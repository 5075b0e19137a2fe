/*
 * Desktop route detail view that adds a blue Change button. Clicking it calls the controller's
 * ChangeRoute only when a controller is attached. After the base layout has run, the button is
 * placed with fixed anchors and margins.
 */
using Sydenor.UI.Common.Dashboard;
using Sydenor.UI.Factories;
using Sydenor.Utils.Localization;
using PeldaRia.UI;
using UnityEngine.Events;

namespace Sydenor.UI.Dashboard.RouteDetail
{
    public class RouteDetailViewDesktop : RouteDetailViewBase
    {
        public UIButton ChangeButton { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            ChangeButton = ButtonFactory.CreateBlue(
                transform, I18n.Dashboard.Get("changeButton"), null,
                ButtonSize.Plain, ButtonStyle.Plain);
            ChangeButton.name = nameof(ChangeButton);
            // The delegate checks Controller at click time, so the button can exist before a
            // controller is assigned.
            ChangeButton.OnClick.AddListener(delegate()
                {
                    if (Controller != null)
                        Controller.ChangeRoute();
                });
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            ChangeButton.Layout(1, 1, 1, 1, 0, 0, 25, 20);
        }
    }
}
