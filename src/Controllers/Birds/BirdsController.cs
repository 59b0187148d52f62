/*
 * Spawns groups of birds at the edges of the active camera's view and flies them forward across
 * it, but only while the level-of-detail signal reports level 2 or 3. Update counts down a spawn
 * timer and calls SpawnBird, which reuses a pooled group or instantiates a random prefab, after
 * which SetRandomPositionToGroup places and aims it. MoveBirds runs every frame, moving active
 * groups and returning those too far from the camera to the pool. Active groups live in
 * listBirdsSpawn and pooled, inactive ones in listDisabelBirds, while OnLodChanged shows or hides
 * the active ones.
 */
using System.Collections.Generic;
using Cameras;
using Controllers.Time;
using Gameplay.LevelOfDetail;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace Controllers.Birds
{
    public class BirdsController : MonoBehaviour
    {
        /// <summary>
        /// Seconds of gameplay time between spawns, counted down with
        /// TimeController.GameplayDeltaTime.
        /// </summary>
        [SerializeField] private float         timeToSpawnBirds             = 10;
        [SerializeField] private float         birdSpeed                    = 10;
        [SerializeField] private float         spawnBirdsPositionY          = 40f;
        /// <summary>
        /// Cap on the groups in listBirdsSpawn; pooled groups don't count toward it.
        /// </summary>
        [SerializeField] private int           maxBirdsGroup                = 100;
        private                  float         timeToSpawn                  = 0;
        private                  List<GameObject> listBirdsSpawn            = new List<GameObject>();
        /// <summary>
        /// Pool of deactivated groups that SpawnBird reuses before it instantiates anything new.
        /// </summary>
        private                  List<GameObject> listDisabelBirds          = new List<GameObject>();       
        [SerializeField] private List<GroupBirds> groupBirdsDefinishon;
        /// <summary>
        /// Distance from the camera position, moved to spawn height, beyond which a group is
        /// deactivated and pooled.
        /// </summary>
        [SerializeField] private float        startDisableDistancetoCamera = 400f;
        private OnLodChangeSignal _onLodChangeSignal;
        
        [Inject]
        public void MyInit(OnLodChangeSignal onLodChangeSignal)
        {
            _onLodChangeSignal = onLodChangeSignal;
            // This subscription is what turns spawning on; until level 2 or 3 arrives, showBirds
            // stays false and nothing spawns.
            _onLodChangeSignal.OnLodChange += this.OnLodChanged;
        }
        
        protected void OnDestroy()
        {
            // Removes the handler added in MyInit so the signal stops calling into a destroyed
            // component.
            _onLodChangeSignal.OnLodChange -= this.OnLodChanged;
        }

        void SpawnBird()
        {
            // The cap is checked before reuse as well, so no more than maxBirdsGroup groups are
            // active at once.
            if (listBirdsSpawn.Count >= maxBirdsGroup)
            {
                Debug.LogError("max amoun birds");
                return;
            }

            GameObject birdsGroup = null;
            if (listDisabelBirds.Count > 0)
            {
                // Takes the last pooled group, so removal happens at the end of the list.
                int id = listDisabelBirds.Count - 1;
               birdsGroup = listDisabelBirds[id];
               listDisabelBirds.RemoveAt(id);
               birdsGroup.gameObject.SetActive(true);
               listBirdsSpawn.Add(birdsGroup);
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so each definition is equally
                // likely; an empty list makes the index throw.
                int typeBirds = Random.Range(0, groupBirdsDefinishon.Count);
                birdsGroup = Instantiate(groupBirdsDefinishon[typeBirds].prefabBirds, transform);
                if (showBirds)
                {
                    birdsGroup.gameObject.SetActive(true);
                    listBirdsSpawn.Add(birdsGroup);
                }
                else
                {
                    birdsGroup.gameObject.SetActive(false);
                    listDisabelBirds.Add(birdsGroup);
                }
            }

            SetRandomPositionToGroup(birdsGroup);
        }

        void SetRandomPositionToGroup(GameObject birdsGroup)
        {
            Vector3 plaverPosition = GameCamera.Active.transform.position;
            plaverPosition.y = spawnBirdsPositionY;

            Vector3 SpawnPositionCenter = plaverPosition;
            
            
            // One random value drives both the edge position and the aim point.
            float xRandomVeiw = Random.Range(0.0f, 1.0f);
           
            // Aim target is somewhere on the viewport diagonal at (x, x), so the group heads into
            // the view rather than along its edge.
            Vector3 pointOnSpwaner =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(xRandomVeiw, xRandomVeiw, 1));

            Vector3 pointCenterCamera =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(0.5f, 0.5f, 1));

            Vector3 pointTop =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(xRandomVeiw, 1f,1));
            Vector3 pointDown =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(xRandomVeiw, 0,1));
            Vector3 pointLeft =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(0, xRandomVeiw,1));
            Vector3 pointRight =
                GameCamera.Active.GetPositionOnYEqualsAndVieport(spawnBirdsPositionY, new Vector3(1, xRandomVeiw,1));
            
            // Range(0, 5) gives 0 to 4. Values 0 to 3 pick the top, bottom, left or right edge,
            // and 4 matches no branch, so the group starts at the camera position at spawn height.
            int spawnSide = Random.Range(0, 5);
            // Pushes the start 10% further out from the view centre than the edge point; for
            // example, centre (0,40,0) and top point (0,40,100) give a start of (0,40,110).
            float SpawnDistace = 0.1f;
            if (spawnSide == 0)
            {
                SpawnPositionCenter = pointTop + (pointTop - pointCenterCamera)* SpawnDistace;
            }
            if (spawnSide == 1)
            {
                SpawnPositionCenter = pointDown + (pointDown - pointCenterCamera)* SpawnDistace;
            }
            if (spawnSide == 2)
            {
                SpawnPositionCenter = pointLeft+ (pointLeft - pointCenterCamera)* SpawnDistace;
            }
            if (spawnSide == 3)
            {
                SpawnPositionCenter = pointRight+ (pointRight - pointCenterCamera)* SpawnDistace;
            }
            

            SpawnPositionCenter.y = spawnBirdsPositionY;
            birdsGroup.transform.position = SpawnPositionCenter;
            // MoveBirds then moves the group along its own forward axis toward this point.
            birdsGroup.transform.LookAt(pointOnSpwaner);
        }
        
        public void Update()
        {
            if (showBirds)
            {
                // timeToSpawn starts at 0, so the first group appears on the first frame birds are
                // shown.
                if (timeToSpawn <= 0)
                {
                    timeToSpawn = timeToSpawnBirds;
                    SpawnBird();
                }

                // The timer only runs while birds are shown, so hidden time doesn't bring the next
                // spawn closer.
                timeToSpawn -= TimeController.GameplayDeltaTime;
            }
            MoveBirds();
        }


        /// <summary>
        /// Groups to pool are collected here first, because removing from listBirdsSpawn inside its
        /// own foreach would throw.
        /// </summary>
        private List<GameObject> helpList = new List<GameObject>();
        void MoveBirds()
        {
            Vector3 plaverPosition = GameCamera.Active.transform.position;
            plaverPosition.y = spawnBirdsPositionY;
            
            Vector3 movement = (Vector3.forward * (birdSpeed * TimeController.GameplayDeltaTime));
            helpList.Clear();
            foreach (var groupBird in listBirdsSpawn)
            {
                // Translate works in local space, so this follows the direction set by LookAt.
                // Groups hidden by HideBirds are still moved and can still be pooled.
                groupBird.transform.Translate(movement);
                if (Vector3.Distance(groupBird.transform.position, plaverPosition) > startDisableDistancetoCamera)
                {
                    helpList.Add(groupBird);
                }
            }

            foreach (var helper in helpList)
            {
                listBirdsSpawn.Remove(helper);
                helper.gameObject.SetActive(false);
                listDisabelBirds.Add(helper);
            }
            helpList.Clear();
        }
        
        
        private bool showBirds = false;
        public void OnLodChanged(int level)
        {
            // Levels 2 and 3 show birds; any other level hides them and stops spawning.
            if (level == 3 || level == 2)
            {
                showBirds = true;
            }
            else
            {
                showBirds = false;
            }

            if (showBirds)
            {
                ShowBirdsFunction();
            }
            else
            {
                HideBirds();
            }
        }

        private void ShowBirdsFunction()
        {

            // Only groups in the active list are shown again; pooled groups stay inactive until
            // SpawnBird reuses them.
            foreach (var birds in listBirdsSpawn)
            {
                birds.gameObject.SetActive(true);
                
            }
        }
        private void HideBirds()
        {

            foreach (var birds in listBirdsSpawn)
            {
                birds.gameObject.SetActive(false);
            }
        }
    }
}
