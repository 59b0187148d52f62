// Stand-in for Unity's Material: holds its property values.
namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        internal readonly ShaderProperties Properties;

        /// <summary>
        /// The shader is ignored, unlike Unity, where it becomes the material's shader and decides
        /// which properties the material has.
        /// </summary>
        public Material(Shader shader)
        {
            Properties = new ShaderProperties();
        }

        public Material(Material source)
        {
            Properties = source.Properties.Copy();
            name = source.name;
        }

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        /// <summary>Shaders are not read here, so a material has the properties that were set on it.</summary>
        public bool HasProperty(int nameID) => Properties.Has(nameID);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public void SetFloat(int nameID, float value) => Properties.Set(nameID, value);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => Properties.Get<float>(nameID);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(int nameID, int value) => Properties.Set(nameID, value);
        public int GetInt(int nameID) => Properties.Get<int>(nameID);
        public void SetColor(int nameID, Color value) => Properties.Set(nameID, value);
        public Color GetColor(int nameID) => Properties.Get<Color>(nameID);
        public void SetTexture(int nameID, Texture value) => Properties.Set(nameID, value);
    }
}
