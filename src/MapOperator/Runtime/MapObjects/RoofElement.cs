/*
 * A simple map object that also keeps the roof element draft giving its kind.
 */
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    public class RoofElement : SimpleMapObject
    {
        public RoofElementDraft Draft { get; }

        public RoofElement(long id, Vector3 position, RoofElementDraft draft) : base(id, position)
        {
            Draft = draft;
        }
    }
}
