/*
 * Builds one flat plane per configured subgrade on the main thread, naming it and giving it the
 * material from its config entry. Each plane is centered over the tile grid's bounds at its own
 * height and scaled to cover those bounds. The renderers are returned in config order.
 */
using System.Threading;
using System.Threading.Tasks;
using MapEssentials.Generators.Configs;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace MapEssentials.Generators
{
    public class SubgradeGenerator : Generator, IHasResult<Renderer[]>
    {
        private readonly Transform _parent;
        private readonly SubgradeGeneratorConfig _config;

        private readonly Rect _mapBound;

        private Renderer[] subGrades;
        
        protected override bool RunOnMainThread => true;


        public SubgradeGenerator(SubgradeGeneratorConfig config, TileGrid tileGrid, IPositionMapper positionMapper)
        {
            _config = config;
            _mapBound = tileGrid.GetGridBound(positionMapper, true);
            // The parent object is created in the constructor, so it exists even if generation
            // never runs.
            _parent = new GameObject("Subgrades").transform;
        }

        protected override Task GenerateAsync(CancellationToken token)
        {
            // The array is only created here, so GetResult called before generation returns null.
            subGrades = new Renderer[_config.SubGrades.Length];
            for (var i = 0; i < _config.SubGrades.Length; i++)
            {
                var grade = _config.SubGrades[i];
                var gradeGo = GameObject.CreatePrimitive(PrimitiveType.Plane);
                gradeGo.name = grade.Name;
                gradeGo.transform.SetParent(_parent);

                // Primitives made by CreatePrimitive come with a renderer, so this lookup finds
                // one.
                gradeGo.TryGetComponent(out Renderer rend);
                rend.material = grade.Material;

                gradeGo.transform.position = _mapBound.center.ToVector3XZ().SetY(grade.VerticalPosition);
                // Unity's default plane is 10 units across, hence the division: bounds of 200 by
                // 100 give a scale of 20 by 10.
                gradeGo.transform.localScale = new Vector3(_mapBound.size.x / 10, 1, _mapBound.size.y / 10);

                subGrades[i] = rend;
            }

            // All the work is synchronous; the completed task only satisfies the async signature.
            return Task.CompletedTask;
        }

        public Renderer[] GetResult() => subGrades;
    }
}
