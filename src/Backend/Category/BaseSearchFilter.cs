namespace Sydenor.Backend.Category
{
    /// <summary>
    /// For filtering of category items
    /// </summary>
    public abstract class BaseSearchFilter
    {
        public const int DefaultLimit = 50;

        protected BaseSearchFilter()
        {
        }

        /// <summary>
        /// CategoryId stays 0 until it is set.
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// How many items are expected in a response. Constant DefaultLimit by default.
        /// </summary>
        public int Limit { get; set; } = DefaultLimit;
    }
}
