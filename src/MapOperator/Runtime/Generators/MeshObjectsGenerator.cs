using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;
using MapOperator.Runtime.Utils.Mesh;
using UnityEngine;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// Builds mesh drafts off the main thread, then shows each with a mesh filter and renderer on
    /// its host object or on a new object under "MapObjects/{Category}".
    /// </summary>
    public abstract class MeshObjectsGenerator : Generator
    {
        [GeneratorInject(false)] protected MapObjectsHolder Holder;

        private readonly List<MeshDraft> _drafts = new List<MeshDraft>();

        public IReadOnlyList<MeshDraft> Drafts => _drafts;

        protected override bool RunOnMainThread => true;

        protected abstract string Category { get; }

        protected abstract void BuildDrafts(List<MeshDraft> drafts, CancellationToken token);

        protected override async Task GenerateAsync(CancellationToken token)
        {
            await Task.Run(() => BuildDrafts(_drafts, token), token);
            var parent = Holder.GetParent(Category);
            for (int i = 0; i < _drafts.Count; i++)
            {
                var gameObject = GetHost(i);
                if (gameObject == null)
                {
                    gameObject = new GameObject(_drafts[i].name);
                    gameObject.transform.SetParent(parent, false);
                }

                gameObject.AddComponent<MeshFilter>().mesh = _drafts[i].ToMesh();
                gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                Progress = (float)i / _drafts.Count;
            }
        }

        /// <summary>
        /// The game object that shows the draft of the index; null for a new one under the category.
        /// </summary>
        protected virtual GameObject GetHost(int index) => null;
    }
}
