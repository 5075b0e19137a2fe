using System.Collections.Generic;
using System.Linq;
using PeldaRia.UI.Controller;
using PeldaRia.Utils.Formatters;
using Sydenor.Backend.Route.Detail;
using Sydenor.Backend.Training;

namespace Sydenor.UI.Training.Dialog.Results
{
    public class ResultsDialogController : ViewController
    {
        private const int ShownResults = 10;

        /// <summary>
        /// The first results by time, each with its place; this ride's own result is marked at its
        /// place among them (a time trial's too, beside the user's earlier times), or follows them
        /// with its own position when it is not among them.
        /// </summary>
        public void SetResults(List<UserSplitResultData> results, UserSplitResultData own)
        {
            var texts = SplitsHelper.Place(results, own, ShownResults, out var ownRow).Select(r => Row(r.Position, r.Result)).ToList();
            GetComponent<ResultsDialog>().SetRows(texts, ownRow);
        }

        private static string Row(int position, UserSplitResultData result) =>
            $"{position,3}. {result.UserName ?? "#" + result.UserId,-18} {TimeFormatter.Format(result.Time.TotalSeconds, TimeFormat.Style1)}";
    }
}
