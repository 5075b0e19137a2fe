/*
 * Shows a header, a vertical list of rows for nearby riders and a footer, driven by a
 * NearbyRidersController that is added in Awake. Callers push data through AddOrUpdateRider and
 * RemoveRider. Rows are kept in a dictionary keyed by rider id, and removed rows are parked in a
 * stack for reuse instead of being rebuilt. LayoutChildren places each row from its smoothed,
 * fractional Order, and rows sliding past either end of the visible range are squashed vertically.
 * In spectator mode rows are clickable and the followed rider gets a named frame image; otherwise
 * that row turns blue.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Sydenor.Backend;
using Sydenor.Backend.User.Settings;
using Sydenor.UI.Common.Avatar;
using Sydenor.UI.Factories;
using PeldaRia.UI;
using PeldaRia.Utils.Units;
using UnityEngine.UI;

namespace Sydenor.UI.Training.NearbyRiders
{
    public abstract class NearbyRidersViewBase : UIView
    {
        private const string HighlightFrameSprite = "Images/Backgrounds/frame";
        private const string HighlightFrameName = "highlight";
        
        private const int DefaultWidth = 200;
        private const int HeaderHeight = 36;
        private const int FooterHeight = 18;

        private UILabel headerLabel;

        private UIView headerView;
        private UIView footerView;

        /// <summary>
        /// Rows currently in use, keyed by rider id. Dictionary order does not matter, because
        /// LayoutChildren positions rows by their Order and not by enumeration order.
        /// </summary>
        private Dictionary<int, RiderView> activeItems = new Dictionary<int, RiderView>();
        /// <summary>
        /// Deactivated rows waiting to be reused. RemoveRider caps this stack at
        /// Controller.DisplayLimit.
        /// </summary>
        private Stack<RiderView> recycledItems = new Stack<RiderView>();

        protected abstract int DefaultItemDisplayLimit { get; }
        
        public abstract int GetItemDisplayLimit(float globalScale);
        
        public NearbyRidersController Controller { get; protected set; }

        /// <summary>
        /// Needs Controller, so it only works after Awake. The click handler reads
        /// riderView.RiderId when the click happens, so a reused row reports the rider it shows at
        /// that moment.
        /// </summary>
        public RiderView CreateRiderView()
        {
            RiderView riderView = UIRect.Create<RiderView>(transform);
            
            if (Controller.SpectatorMode)
            {
                riderView.AddComponent<Button>().onClick.AddListener(() => { Controller.RiderViewClickedAction?.Invoke(riderView.RiderId); });
            }

            return riderView;
        }
        
        protected override void Awake()
        {
            base.Awake();
            // Added in Awake so that Start, CreateRiderView and the layout can read its settings.
            Controller = AddComponent<NearbyRidersController>();
        }

        protected override void Start()
        {
            base.Start();
                        
            // Runs in Start, after Initialize has created headerLabel.
            headerLabel.Text = Controller.SpectatorMode ? I18n.Training.Get("nearby") : I18n.Training.Get("nearbyYou");
        }

        protected override void Initialize()
        {
            base.Initialize();

            Width = DefaultWidth;
            
            headerView = UIRect.Create<UIView>(transform, nameof(headerView));
            headerView.Size = new Vector2(DefaultWidth, HeaderHeight);
            headerView.BackgroundColor = Colors.Black;
            headerView.CornerRadius = new Vector4(16, 16, 0, 0);
            
            headerLabel = LabelFactory.Create(headerView.transform, string.Empty, 16, FontTypeFace.Proportional);
            headerLabel.Color = Colors.White;
            
            footerView = UIRect.Create<UIView>(transform, nameof(footerView));
            footerView.Size = new Vector2(DefaultWidth, FooterHeight);
            footerView.BackgroundColor = Colors.Black50;
            footerView.CornerRadius = new Vector4(0, 0, 16, 16);
        }

        /// <summary>
        /// Avatar, color, name and leader flag are applied only when the id is not active yet,
        /// whether the row is recycled or new. For an existing id only order, values, badge and
        /// highlight are refreshed.
        /// </summary>
        public void AddOrUpdateRider(int id, int order, string avatarUrl, Color riderColor, string riderName, double distanceDifference, double value, SydenorAttribute valueAttribute, bool followedRider, bool groupRideLeader, Backend.Career.BadgeData careerBadge)
        {
            RiderView riderView;
            if (!activeItems.TryGetValue(id, out riderView))
            {
                if (recycledItems.Count > 0)
                {
                    riderView = recycledItems.Pop();
                    riderView.Active = true;
                }

                else
                {
                    riderView = CreateRiderView();
                }

                riderView.SetRiderItems(avatarUrl, riderColor, riderName, groupRideLeader);
                activeItems.Add(id, riderView);
            }

            if (followedRider)
            {
                // Moves the followed row to the end of the sibling list, so it is drawn over rows
                // that overlap it while they slide.
                riderView.SetAsLastSibling();
            }

            riderView.UpdateOrder(order);
            // UpdateValues resets BackgroundColor to the alternating shade. HighlightFollowedRider
            // runs after it, so the blue highlight wins for the followed row.
            riderView.UpdateValues(id, distanceDifference, value, valueAttribute, Controller.UnitSystem, Controller.PowerUnit, followedRider, groupRideLeader);
            riderView.SetLevelBadge(careerBadge);

            if (followedRider)
            {
                HighlightFollowedRider(riderView);
                if (Controller.OnlineRaceMode)
                {
                    SetFollowedRiderRank(id, riderView);
                }
            }
            else
            {
                // Restores the avatar and hides the rank label, in case this row earlier showed a
                // followed rider's rank.
                riderView.AvatarView.Active = true;
                riderView.RiderRankLabel.Active = false;
            }
            
            NeedsLayoutChildren = true;
        }

        /// <summary>
        /// An unknown id is ignored. A removed row goes back to the pool while the pool is smaller
        /// than the display limit; otherwise its GameObject is destroyed.
        /// </summary>
        public void RemoveRider(int id)
        {
            RiderView riderView;
            if (activeItems.TryGetValue(id, out riderView))
            {
                activeItems.Remove(id);
                if (recycledItems.Count < Controller.DisplayLimit)
                {
                    RemoveViewHighlight(riderView);
                    riderView.Active = false;
                    recycledItems.Push(riderView);
                }
                else
                {
                    Destroy(riderView.gameObject);
                }
            }
        }

        private void SetFollowedRiderRank(int riderId, RiderView view)
        {
            // Yields null when no rank function is set, or when the function returns null. In that
            // case the rank label keeps its previous text.
            var newRank = Controller.GetOnlineRaceRiderRankFunc?.Invoke(riderId, -1, Common.GenderFilter.All);
            if (newRank != null)
            {
                view.UpdateRank(newRank.Value);
            }            
        }
        
        /// <summary>
        /// In spectator mode, one frame found by name is created on first use with the row's size.
        /// Each call tints it with the rider's avatar color and reparents it to the followed row.
        /// </summary>
        private void HighlightFollowedRider(RiderView view)
        {
            if (Controller.SpectatorMode)
            {
                var frame = GetHighlightFrameGameObject();
                var frameUI = frame == null ? UIRect.Create<UIImage>(view.transform, HighlightFrameName) : frame.GetComponent<UIImage>();
                if (frame == null)
                {
                    frameUI.Size = view.Size;
                    frameUI.Sprite = Resources.Load<Sprite>(HighlightFrameSprite);
                    frameUI.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0, 0, 0, 0);
                }

                frameUI.Color = view.AvatarView.BackgroundColor;
                frameUI.Parent = view.transform;
            }
            else
            { 
                view.BackgroundColor = Colors.Blue; 
            }
        }
        
        private void RemoveViewHighlight(RiderView riderView)
        {
            if (!Controller.SpectatorMode)
            {
                return;
            }
            
            var frame = GetHighlightFrameGameObject();
            if (frame == null)
            {
                return;
            }

            // The frame is destroyed only if it currently sits on the row being removed; a frame
            // on another row is left in place.
            if (riderView.transform.Equals(frame.transform.parent.transform))
            {
                Destroy(frame);
            }
        }

        public GameObject GetHighlightFrameGameObject()
        {
            // GameObject.Find searches all active objects in the scene by name, not just this
            // list's children.
            return GameObject.Find(HighlightFrameName);
        }
        

        public void Hide()
        {
            Active = false;
        }

        public void Show()
        {
            Active = true;
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();
            
            var displayLimit = Controller.DisplayLimit;

            // Rows are 44 units tall, matching RiderView's height. Example: with a limit of 4 and
            // 6 active riders, 4 * 44 = 176, so Height = 36 + 18 + 176 = 230.
            var activeItemsHeight = Mathf.Min(displayLimit, activeItems.Count) * 44;
            
            Height = HeaderHeight + FooterHeight + activeItemsHeight;
            
            headerLabel.Size = headerView.Size;
            headerLabel.Layout(0.5f, 0.5f, 0.5f, 0.5f, 0, 0, 0, 0);

            // Row slot 0 starts directly below the header.
            var position = new Vector2(headerView.Position.x, headerView.Position.y + HeaderHeight);
            foreach (var riderView in activeItems.Values)
            {
                var order = riderView.Order;
                // Rows that have slid more than one slot above the top are skipped and keep their
                // last position and scale.
                if (order < -1f)
                {
                    continue;
                }
                
                // Rows more than two slots past the last visible index are likewise skipped.
                if (order > displayLimit + 1)
                {
                    continue;
                }

                // Rows with displayLimit - 1 < order <= displayLimit + 1 shrink while sliding out
                // at the bottom. With a limit of 4, order 3.5 gives a y-scale of 1 - 0.5 = 0.5,
                // and order 4 or more gives 0.
                if (order > displayLimit - 1)
                {
                    riderView.Position =  position + new Vector2(0f, 44f * order);
                    riderView.Scale = new Vector3(1f, Mathf.Max(1f -  (order - displayLimit + 1), 0f), 1f);
                    continue;
                }

                // For 0 <= order <= displayLimit - 1, the row is full size at 44 * order below the
                // header.
                if (order >= 0)
                {
                    riderView.Position = position + new Vector2(0f, 44f * order);
                    riderView.Scale = Vector3.one;
                    continue;
                }

                // For -1 <= order < 0, the row is pinned at the top and its y-scale is order + 1.
                // For example, -0.25 gives 0.75.
                riderView.Position = position + new Vector2(0f, 0);
                riderView.Scale = new Vector3(1, Mathf.Max(order + 1f, 0f), 1f);
            }

            // The footer goes right after the visible rows' height, not after the last row
            // actually placed.
            footerView.Position = new Vector2(0f, position.y + activeItemsHeight);
        }
    }
}
