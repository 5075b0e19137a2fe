/*
 * Cycling card that adds a virtual partners row above the live-rider row, with an icon, a count, a
 * label and an Edit button. The button's text switches once partners exist. Edit clicks go out
 * through ButtonClickAction.
 */
using System;
using Sydenor.UI.Dashboard.ActivityChart;
using PeldaRia.UI;
using PeldaRia.UI.Layouter;
using UnityEngine;

namespace Sydenor.UI.Dashboard.VirtualPartners
{
    public class VirtualPartnersViewCycling : VirtualPartnersViewBase
    {
        const string VirtualPartnersIconPath = "Images/Icons/icon-virtual";

        public UIButton EditButton { get; private set; }

        UIImage virtualPartnersImage;
        UILabel virtualPartnersLabel;
        UILabel virtualPartnersValueLabel;

        public Action ButtonClickAction { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            virtualPartnersImage = UIRect.Create<UIImage>(transform);
            virtualPartnersImage.name = "virtualPartnersImage";
            virtualPartnersImage.Sprite = Resources.Load<Sprite>(VirtualPartnersIconPath);
            virtualPartnersImage.Size = new Vector2(22, 20);
            virtualPartnersImage.Color = Colors.LightGray;
            
            virtualPartnersValueLabel = Factories.LabelFactory.Create(transform, 19, Fonts.WorkSansBlack);
            virtualPartnersValueLabel.name = "virtualPartnersValueLabel";
            virtualPartnersValueLabel.Color = Colors.White;
            virtualPartnersValueLabel.Text = "0";

            virtualPartnersLabel = Factories.LabelFactory.Create(transform, I18n.Dashboard.Get("virtualPartnersVirtualPartners"), 19, FontTypeFace.Proportional);
            virtualPartnersLabel.name = "virtualPartnersLabel";
            virtualPartnersLabel.Color = Colors.LightGray;
            virtualPartnersLabel.Alignment = TextAnchor.MiddleLeft;

            EditButton = Factories.ButtonFactory.CreateWhite25(transform, I18n.Dashboard.Get("editButton"));
            EditButton.name = "EditButton";
            EditButton.OnClick.AddListener(() => ButtonClickAction?.Invoke());

            // The indicator was created in the base before these children, so it is moved last to
            // draw above them.
            waitingIndicatorView.SetAsLastSibling();
        }

        /// <summary>
        /// With 3 partners the button reads changeButton and the count shows "3"; with 0 it reads
        /// editButton. The base runs last, so the relayout and the hiding of the indicator happen
        /// after both counts are set.
        /// </summary>
        public override void SetRidersCount(int liveRiders, int virtualPartners)
        {
            EditButton.Text = virtualPartners > 0 ? I18n.Dashboard.Get("changeButton") : I18n.Dashboard.Get("editButton");
            virtualPartnersValueLabel.Text = virtualPartners.ToString();
            base.SetRidersCount(liveRiders, virtualPartners);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            virtualPartnersImage.CenterX = 32;
            // This row's bottom sits 40 units above the rider icon. Its count shares the left edge
            // at 62, so the two numbers line up.
            virtualPartnersImage.Bottom = liveRacersImage.Top - 40;
            
            virtualPartnersValueLabel.TrimSize();
            virtualPartnersValueLabel.CenterY = virtualPartnersImage.CenterY;
            virtualPartnersValueLabel.Left = liveRacersValueLabel.Left;

            virtualPartnersLabel.TrimSize();
            virtualPartnersLabel.CenterY = virtualPartnersValueLabel.CenterY;
            virtualPartnersLabel.Left = virtualPartnersValueLabel.Right + 8;

            EditButton.CenterY = virtualPartnersLabel.CenterY;
            // Right-aligned with the watch button, even when that button is hidden.
            EditButton.Right = WatchButton.Right;
        }
    }
}
