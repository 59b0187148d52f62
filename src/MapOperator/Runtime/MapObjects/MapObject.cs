using MapOperator.Runtime.Data.ConvertedData;
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A generated object of the map with the game object that shows it.
    /// </summary>
    public abstract class MapObject
    {
        public GameObject GameObject { get; set; }
        public bool IsCreated => GameObject != null;
        protected MapObject()
        {
            MaterialPropertyBlockWrapper = new MaterialPropertyBlockWrapper(this);
        }

        public MaterialPropertyBlockWrapper MaterialPropertyBlockWrapper { get; }

        public abstract long ID { get; }

        public virtual void Destroy()
        {
            if (GameObject != null)
            {
                Object.Destroy(GameObject);
            }

            GameObject = null;
        }
    }
}
