/*
 * Creates a wall between the start and end transforms through the injected WallConstructor, using
 * the draft looked up by a fixed id; Bind injects this GameObject from the assigned context.
 */
using Data.Building;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Walls
{
    public class WallCreateTester : MonoBehaviour
    {
        [SerializeField] private Transform start;
        [SerializeField] private Transform end;
        [SerializeField] private GameObjectContext _context;

        [Inject] private WallConstructor _wallConstructor;

        private void Bind()
        {            
            _context.Container.InjectGameObject(gameObject);
        }

        public void Create()
        {
            _wallConstructor.CreateWall(start.position,
                end.position, BuildingsDatas.Instance.GetPlaceableObjectDraftById("bld_wooden_palisade"), 5);
        }
    }
}
