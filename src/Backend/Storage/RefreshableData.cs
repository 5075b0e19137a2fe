/*
 * Record that also carries the time its data was last refreshed.
 */
using System;

namespace Sydenor.Backend.Storage
{
    public class RefreshableData : BaseData
    {
        public DateTime LastRefreshed;
    }
}
