/*
 * Base marker payload holding only the immutable marker ID.
 */
namespace Expedition.Markers
{
    public class MarkerData
    {
        public MarkerID ID { get; }

        public MarkerData(MarkerID id)
        {
            ID = id;
        }
    }
}
