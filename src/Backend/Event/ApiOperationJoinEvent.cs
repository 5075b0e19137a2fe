using System.Collections.Generic;
using System.Net.Http;
using Sydenor.Backend.Api;

namespace Sydenor.Backend.Event
{
    /// <summary>
    /// Joins the user to an event; the server refuses a protected one's wrong password (403).
    /// </summary>
    public class ApiOperationJoinEvent : ApiOperation
    {
        private readonly int eventId;
        private readonly string password;

        public ApiOperationJoinEvent(int eventId, string password)
        {
            this.eventId = eventId;
            this.password = password;
        }

        protected override string Uri => "/event/join";

        protected override HttpMethod HttpMethod => HttpMethod.Post;

        protected override void SetUpParameters(IDictionary<string, string> p)
        {
            p["eventid"] = eventId.ToString();
            p["password"] = password ?? "";
        }
    }
}
