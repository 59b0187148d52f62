/*
 * Handles a building that is placed with the cursor. It instantiates the draft's prefab through
 * Addressables at a stored position and rotation, keeps the spawned transform so it can be turned,
 * and releases the instance if placement is cancelled. Because instantiation finishes
 * asynchronously, isSpawning and releasePendingSpawn let a cancel that arrives during loading
 * release the instance once it completes. A SpawnBuilding call made during loading clears that
 * pending release and reuses the load already in flight.
 */
using System;
using Opencoding.Console;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace Gameplay.Rebuilding.CustomBuildings
{
    public class CustomBuilding : IPlaceableCursorUser
    {
        public event Action<Structure> OnPlaced;

        private readonly CustomBuildingDraft draft;
        
        private Vector3 position;
        private Quaternion rotation;

        /// <summary>
        /// isSpawning is true from the InstantiateAsync request until OnBuildingSpawned runs.
        /// </summary>
        private bool isSpawning;
        /// <summary>
        /// releasePendingSpawn is set when placement is cancelled before the instance exists.
        /// </summary>
        private bool releasePendingSpawn;
        private CustomBuildingMonoBehaviour customBuildingMonoBehaviour;
        private Transform transform;

        public Rect Size { get; }

        public CustomBuilding(CustomBuildingDraft draft)
        {
            this.draft = draft;
        }

        public void SpawnBuilding()
        {
            // A repeat call while loading starts no second load and withdraws any pending cancel.
            if (isSpawning)
            {
                releasePendingSpawn = false;
                return;
            }
            
            isSpawning = true;

            Addressables.InstantiateAsync(draft.assetReferenceGameObject, position, rotation).Completed += OnBuildingSpawned;
        }

        private void OnBuildingSpawned(AsyncOperationHandle<GameObject> obj)
        {
            // The load finished after a cancel, so the new instance is released at once and no
            // fields point at it.
            if (releasePendingSpawn)
            {
                releasePendingSpawn = false;
                isSpawning = false;
                Addressables.ReleaseInstance(obj.Result);
                return;
            }

            // Only a kept instance fills these fields, and RotateLeft, RotateRight and SetRotation
            // act on it.
            customBuildingMonoBehaviour = obj.Result.GetComponent<CustomBuildingMonoBehaviour>();
            transform = customBuildingMonoBehaviour.transform;
            isSpawning = false;
        }

        /// <summary>
        /// Needs a spawned instance, because customBuildingMonoBehaviour is dereferenced here.
        /// </summary>
        public void Despawn()
        {
            Addressables.ReleaseInstance(customBuildingMonoBehaviour.gameObject);
            customBuildingMonoBehaviour = null;
        }

        public Vector3 GetPosition()
        {
            return position;
        }
        
        public Vector3 GetRotation()
        {
            return rotation.eulerAngles;
        }

        /// <summary>
        /// Only stores the value used by the next spawn; an instance that already exists does not
        /// move.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Transform.Rotate takes degrees, so this turns Time.deltaTime degrees per call, about one
        /// degree per second if called every frame.
        /// </summary>
        public void RotateLeft()
        {
            if (transform == null)
                return;
            
            transform.Rotate(Vector3.up, Time.deltaTime);
            // The new rotation is copied back so GetRotation and a later spawn use it.
            rotation = transform.rotation;
        }
        
        public void RotateRight()
        {
            if (transform == null)
                return;
            
            transform.Rotate(Vector3.up,-Time.deltaTime);
            rotation = transform.rotation;
        }

        /// <summary>
        /// Sets yaw on the spawned instance and requires transform to be set.
        /// </summary>
        public void SetRotation(float rotation)
        {
            transform.rotation = Quaternion.Euler(0, rotation, 0);
        }

        /// <summary>
        /// The cursor always goes back to default. When placeObject is true the instance is kept;
        /// otherwise it is released now or, if still loading, flagged for release.
        /// </summary>
        public void OnCursorReleased(bool placeObject)
        {
            GameInput.CursorsManager.SelectDefaultCursor();

            if (placeObject == false)
            {
                if (customBuildingMonoBehaviour != null)
                {
                    Despawn();
                }
                else if (isSpawning)
                {
                    releasePendingSpawn = true;
                }
            }
        }
    }
}
