// Stand-in for Unity's PostProcessVolume: holds its profile; like Unity, profile gives this volume's own copy of sharedProfile.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        private PostProcessProfile _profile;

        public PostProcessProfile sharedProfile;

        public PostProcessProfile profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = sharedProfile != null ? Instantiate(sharedProfile) : CreateInstance();
                }

                return _profile;
            }
            set => _profile = value;
        }

        private static PostProcessProfile CreateInstance() => ScriptableObject.CreateInstance<PostProcessProfile>();
    }
}
