using MapOperator.Runtime.Data.ConvertedData;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A generated land area (land use, park, water...).
    /// </summary>
    public class Land : MapObject
    {
        public MapObjectData Data { get; }

        public Land(MapObjectData data)
        {
            Data = data;
        }

        public override long ID => Data.Id;
    }
}
