using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// One material property block per map object, made on first use. Values set through the
    /// wrapper are applied at once to the renderers of the object's game object.
    /// </summary>
    public class MaterialPropertyBlockWrapper
    {
        private readonly MapObject _owner;
        private MaterialPropertyBlock _block;

        public MaterialPropertyBlockWrapper(MapObject owner = null)
        {
            _owner = owner;
        }

        public MaterialPropertyBlock GetMaterialPropertyBlock() => _block ??= new MaterialPropertyBlock();

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value)
        {
            GetMaterialPropertyBlock().SetColor(nameID, value);
            Apply();
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value)
        {
            GetMaterialPropertyBlock().SetFloat(nameID, value);
            Apply();
        }

        public void Apply()
        {
            if (_owner?.GameObject == null)
            {
                return;
            }

            foreach (var renderer in _owner.GameObject.GetComponentsInChildren<Renderer>())
            {
                renderer.SetPropertyBlock(_block);
            }
        }
    }
}
