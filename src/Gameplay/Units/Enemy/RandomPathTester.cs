/*
 * Starts a random-walk path request from this object's position through the Seeker on the same
 * GameObject. It uses pathLength as the maximum length and pathSpread as the spread.
 */
using UnityEngine;

namespace Gameplay.Units.Enemy
{
    public class RandomPathTester : MonoBehaviour
    {
        public int pathLength = 100;
        public int pathSpread = 90;

        public void FindPath()
        {
            int maxLength = pathLength;
            var p = Pathfinding.RandomPath.Construct(transform.position, maxLength);
            
            p.spread = pathSpread;
            
            GetComponent<Pathfinding.Seeker>().StartPath(p);
        }
    }
}
