/*
 * One row of the achievements list. It keeps an ordered set of achievement cards and lays them out
 * left to right, centered vertically in the row. The column count, card width and gap all come
 * from the row width. The count is based on the reference card width plus spacing, the width is
 * clamped to 200–280, and the gap takes up whatever space is left. The static GetItemCount lets
 * callers decide how many cards to put in each row before filling it.
 */
using System.Collections.Generic;
using System.Linq;
using PeldaRia.UI;
using PeldaRia.UI.ListView;
using UnityEngine;

namespace Sydenor.UI.UserProfile.New.Career.Achievement
{
    public class AchievementsListItemView : UIListViewItem
    {
        public const int ReferenceItemWidth = 240;
        public const int ReferenceItemHeight = 376;
        private const int ReferenceSpace = 32;
        private const int SideInset = 160;

        private const int MinItemWidth = 200;
        private const int MaxItemWidth = 280;

        private readonly List<AchievementViewBase> items = new List<AchievementViewBase>();
        public int Count => items.Count;

        public void Add(AchievementViewBase item)
        {
            // Reparents the card under this row and gives it the reference size; LayoutChildren
            // later replaces the width.
            item.Parent = transform;
            item.Size = new Vector2(ReferenceItemWidth, ReferenceItemHeight);
            items.Add(item);
        }

        public void Remove(AchievementViewBase item)
        {
            // Only drops the card from the list; its parent and game object are left as they are.
            items.Remove(item);
        }

        public AchievementViewBase Get(int index)
        {
            // An index at or past Count returns null instead of throwing.
            if (index >= Count)
                return null;
            return items[index];
        }

        public AchievementViewBase GetLast()
        {
            return items.LastOrDefault();
        }

        public static int GetItemCount(float width)
        {
            // Counts how many reference-width cards with their gaps fit between the side insets,
            // rounding up. Width 1920 gives (1600 + 32) / 272 = 6, and width 1000 gives 712 / 272
            // ≈ 2.6, which rounds up to 3.
            var count = Mathf.CeilToInt((width - 2 * SideInset + ReferenceSpace) / (ReferenceItemWidth + ReferenceSpace));
            // Narrow or zero widths still produce one column.
            return Mathf.Max(count, 1);
        }

        private static float GetItemWidth(float width, int itemCount)
        {
            // Splits the inner width evenly after the gaps. For width 1000 with 3 columns, (680 -
            // 64) / 3 ≈ 205.3, which is inside the clamp.
            var itemWidth = (width - 2 * SideInset - (itemCount - 1) * ReferenceSpace) / itemCount;
            return Mathf.Clamp(itemWidth, MinItemWidth, MaxItemWidth);
        }

        private static float GetItemSpace(float width, int columnCount, float itemWidth)
        {
            if (columnCount <= 1)
                return ReferenceSpace;
            // The gap absorbs whatever the clamped cards leave over; for width 1000, 3 columns of
            // 205.3 leave (680 - 616) / 2 = 32.
            return (width - 2 * SideInset - columnCount * itemWidth) / (columnCount - 1);
        }

        protected override void LayoutChildren()
        {
            base.LayoutChildren();

            var columnCount = GetItemCount(Width);
            var itemWidth = GetItemWidth(Width, columnCount);
            var itemSpace = GetItemSpace(Width, columnCount, itemWidth);

            float x = SideInset;
            // Cards are centered on the row's vertical middle, and each next card starts at the
            // previous card's right edge plus the gap.
            var y = Height / 2;
            foreach (var item in items)
            {
                item.Width = itemWidth;
                item.Height = ReferenceItemHeight;
                item.Left = x;
                item.CenterY = y;
                x = item.Right + itemSpace;
            }
        }
    }
}
