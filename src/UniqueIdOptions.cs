namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Holds the worker id for the unique id options.
    /// </summary>
    public class UniqueIdOptions
    {
        /// <summary>
        /// Gets or sets the unique id options worker id.
        /// </summary>
        public int WorkerId { get; set; }
    }
}
