/*
 * Base record type whose public Id field is what BaseDao.CheckId compares.
 */
using fastJSON;
using JetBrains.Annotations;

namespace Sydenor.Backend.Storage
{
    public class BaseData
    {
        public int Id;
    }
}
