using System.Collections.Generic;
using System.Linq;
using Sydenor.Backend.Route.Detail;

namespace Sydenor.Backend.Training
{
    public static class SplitsHelper
    {
        /// <summary>
        /// 1 plus the results faster than the time (seconds); a rider's own result among them, or an
        /// equal time, does not count. online: the results are this race's, else the route's best
        /// times; both rank alike.
        /// </summary>
        public static int GetSplitRank(double time, List<UserSplitResultData> results, bool online) =>
            1 + (results?.Count(r => r.Time.TotalSeconds < time) ?? 0);

        /// <summary>
        /// The first shown results by time, each with its place; the own result (if any) is at its
        /// place among them (its Position, from GetSplitRank; those after it a place down), or follows
        /// them with its place when not among them; ownRow is its row, -1 for none. An online race's
        /// own result is one of the results already, at its place by time.
        /// </summary>
        public static List<(int Position, UserSplitResultData Result)> Place(List<UserSplitResultData> results, UserSplitResultData own, int shown, out int ownRow)
        {
            var sorted = (results ?? new List<UserSplitResultData>()).OrderBy(r => r.Time).ToList();
            if (own != null && !sorted.Contains(own))
            {
                sorted.Insert(own.Position - 1, own);
            }

            var rows = sorted.Take(shown).Select((r, i) => (i + 1, r)).ToList();
            ownRow = own == null ? -1 : sorted.IndexOf(own);
            if (ownRow >= shown)
            {
                rows.Add((ownRow + 1, own));
                ownRow = shown;
            }

            return rows;
        }
    }
}
