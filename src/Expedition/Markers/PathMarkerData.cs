/*
 * Default marker data that targets the path's end point and also keeps the path line for drawing.
 */
using Navigation.Paths;

namespace Expedition.Markers
{
    public class PathMarkerData : DefaultMarkerData
    {
        public PathLine PathLine { get; private set; }

        public PathMarkerData(MarkerID id, PathLine pathLine) : base(id, pathLine.GetPathEnd(), true) { PathLine = pathLine; }
    }
}
