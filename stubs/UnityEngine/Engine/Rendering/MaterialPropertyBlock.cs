// Stand-in for Unity's MaterialPropertyBlock: per-renderer property values, held.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal ShaderProperties Properties = new ShaderProperties();

        public void SetFloat(int nameID, float value) => Properties.Set(nameID, value);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => Properties.Get<float>(nameID);
        public void SetInt(int nameID, int value) => Properties.Set(nameID, value);
        public void SetColor(int nameID, Color value) => Properties.Set(nameID, value);
        public void SetTexture(int nameID, Texture value) => Properties.Set(nameID, value);
    }
}
