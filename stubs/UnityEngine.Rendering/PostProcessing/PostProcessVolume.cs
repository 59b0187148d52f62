// Stand-in for Unity's PostProcessVolume: holds its profile, made on first use.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        private PostProcessProfile _profile;

        public PostProcessProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = ScriptableObject.CreateInstance<PostProcessProfile>();
                }

                return _profile;
            }
        }
    }
}
