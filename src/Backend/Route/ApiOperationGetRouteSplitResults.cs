using System.Collections.Generic;
using Sydenor.Backend.Api;
using Sydenor.Backend.Route.Detail;

namespace Sydenor.Backend.Route
{
    /// <summary>
    /// The route's best times at its splits (/route/splitresults), each rider's best, to race against.
    /// </summary>
    public class ApiOperationGetRouteSplitResults : ApiOperation<List<RouteSplitResultData>>
    {
        private readonly int routeId;

        public ApiOperationGetRouteSplitResults(int routeId)
        {
            this.routeId = routeId;
        }

        protected override string Uri => "/route/splitresults";

        protected override void SetUpParameters(IDictionary<string, string> p)
        {
            p["routeid"] = routeId.ToString();
        }
    }
}
