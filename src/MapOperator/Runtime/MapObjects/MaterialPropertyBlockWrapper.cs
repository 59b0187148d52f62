using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// One material property block per map object, made on first use.
    /// </summary>
    public class MaterialPropertyBlockWrapper
    {
        private MaterialPropertyBlock _block;

        public MaterialPropertyBlock GetMaterialPropertyBlock() => _block ??= new MaterialPropertyBlock();
    }
}
