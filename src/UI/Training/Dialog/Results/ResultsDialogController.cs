using System.Collections.Generic;
using System.Linq;
using PeldaRia.UI.Controller;
using PeldaRia.Utils.Formatters;
using Sydenor.Backend.Route.Detail;

namespace Sydenor.UI.Training.Dialog.Results
{
    public class ResultsDialogController : ViewController
    {
        private const int ShownResults = 10;

        /// <summary>
        /// The first results by time, each with its place; this ride's own result is marked among
        /// them, or follows them with its own position when it is not one of them (a time trial's,
        /// beside the user's earlier times).
        /// </summary>
        public void SetResults(List<UserSplitResultData> results, UserSplitResultData own)
        {
            var sorted = (results ?? new List<UserSplitResultData>()).OrderBy(r => r.Time).Take(ShownResults).ToList();
            var texts = sorted.Select((r, i) => Row(i + 1, r)).ToList();
            var ownRow = own == null ? -1 : sorted.IndexOf(own);
            if (own != null && ownRow < 0)
            {
                ownRow = texts.Count;
                texts.Add(Row(own.Position, own));
            }

            GetComponent<ResultsDialog>().SetRows(texts, ownRow);
        }

        private static string Row(int position, UserSplitResultData result) =>
            $"{position,3}. {result.UserName ?? "#" + result.UserId,-18} {TimeFormatter.Format(result.Time.TotalSeconds, TimeFormat.Style1)}";
    }
}
