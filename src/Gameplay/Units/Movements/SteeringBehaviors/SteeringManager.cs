/*
 * Accumulates steering forces for one agent's Movement and turns their sum into a new velocity.
 * Each public behaviour call (Seek, Flock, Separation, Queue, AvoidObstacles, AvoidWalls,
 * AvoidVehicles) adds its force to the shared _steering vector. ApplySteeringForce then caps that
 * sum by the maximum steering force times the gameplay delta time, adds it to the velocity, caps
 * the velocity at MaxSpeed and resets the sum to zero. Behaviours must therefore be called before
 * ApplySteeringForce in each step, and Queue must come after the forces it damps because it reads
 * the running sum. DoAvoidWall and GetWallAvoidTarget only compute values and leave _steering
 * untouched.
 */
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Utils.Geometry;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Gameplay.Units.Movements.SteeringBehaviors
{
    public class SteeringManager
    {
        private readonly Movement _movement;
        private readonly AgentSettings _settings;
        private readonly Collider[] _buffer = new Collider[5];
	    
        /// <summary>
        /// Running sum of the forces added since the last ApplySteeringForce call, which zeroes it.
        /// </summary>
        private Vector3 _steering;

        public SteeringManager(Movement movement)
        {
            _movement = movement;
            _settings = _movement.Settings;
        }

        /// <summary>
        /// The distance from the zero vector is the magnitude, so this is false only when all three
        /// components are exactly zero.
        /// </summary>
        public bool HasForcesApplied() =>
            Vector3.Distance(_steering, Vector3.zero) != 0;

        public void Seek(Vector3 target, float slowingRadius, Vector3 destination) =>
            _steering += DoSeek(target, slowingRadius, destination);

        public void Flock() =>
            _steering += DoFlocking();

        public void Separation() =>
            _steering += DoSeparation();

        public void Queue() =>
            _steering += DoQueue();

        public void AvoidObstacles() =>
            _steering += DoAvoidObstacles();

        public void AvoidWalls(List<Segment2> walls, Vector3 destination) =>
            _steering += GetWallAvoidForce();

        public void AvoidVehicles() =>
            _steering += DoAvoidVehicles();

        /// <summary>
        /// Returns desired velocity minus current velocity. The target supplies the direction and
        /// the destination supplies the distance used for slowing, and the two can differ. Example:
        /// slowingRadius 4 is squared to 16. With the destination 2 units away, distance is 4, the
        /// ratio is 0.25 and the desired speed is 0.25 × MaxSpeed if MinStoppingForce is at most
        /// 0.25. Because both values are squared, speed falls with the square of the remaining
        /// distance.
        /// </summary>
        private Vector3 DoSeek(Vector3 target, float slowingRadius, Vector3 destination)
        {
            var force = target - _movement.Position;

            // A target on top of the agent gives a zero desired velocity, so the result only
            // brakes against the current velocity.
            if(force.sqrMagnitude < float.Epsilon)
                force = Vector3.zero;

            var distance = (destination - _movement.Position).sqrMagnitude;
            force.Normalize();
            // Squared so it compares with the squared distance above. A radius of 0, as
            // GetWallAvoidForce passes, disables slowing and always asks for full MaxSpeed.
            slowingRadius *= slowingRadius;
            if(slowingRadius > 0 && distance <= slowingRadius)
            {
                force *= _movement.MaxSpeed * Mathf.Clamp(distance / slowingRadius, _settings.MinStoppingForce, 1f);
            }
            else
            {
                force *= _movement.MaxSpeed;
            }

            return force - _movement.Velocity;
        }

        /// <summary>
        /// Builds two neighbour sets. Agents whose currentDestination lies within Radius of this
        /// agent's destination feed alignment and cohesion. Agents physically within AvoidRadius
        /// feed separation. Each part is normalized and then weighted, so its length equals its
        /// weight whatever the distances are.
        /// </summary>
        private Vector3 DoFlocking()
        {
            if(_movement.Neighbours.Count == 0)
                return Vector3.zero;
            
            Vector3 avgPosition = Vector3.zero;
            Vector3 avgNeighboursPosition = Vector3.zero;
            Vector3 avgDirection = Vector3.zero;
            int positionCount = 0;
            int neighboursPositionCount = 0;
            foreach (var n in _movement.Neighbours) 
            {
                if (n == _movement)
                    continue;

                // Alignment and cohesion group agents by shared goal rather than by nearness, so
                // agents heading elsewhere do not pull this one.
                if ((n.currentDestination - _movement.currentDestination).sqrMagnitude < _settings.Radius * _settings.Radius)
                {
                    avgPosition += n.Position;
                    avgDirection += n.Direction;
                    positionCount++;
                }

                if ((n.Position - _movement.Position).sqrMagnitude <= _settings.AvoidRadius * _settings.AvoidRadius)
                {
                    avgNeighboursPosition += n.Position - _movement.Position;
                    neighboursPositionCount++;
                }
            }
		    
            Vector3 alignmentVector = Vector3.zero;
            Vector3 cohesionVector = Vector3.zero;
            Vector3 separationVector = Vector3.zero;
            
            if (positionCount > 0)
            {
                avgDirection /= positionCount;
                alignmentVector = avgDirection.normalized * _settings.AlignmentWight;

                avgPosition /= positionCount;
                // Turns the average position into an offset from this agent, so cohesion points
                // toward the group's centre.
                avgPosition -= _movement.Position;
                cohesionVector = avgPosition.normalized * _settings.CohesionWeight;
            }

            if (neighboursPositionCount > 0)
            {
                avgNeighboursPosition /= neighboursPositionCount;
                // The negated average offset points away from crowded neighbours.
                separationVector = avgNeighboursPosition.normalized * -1f * _settings.SeparationWeight;
            }

            return alignmentVector + cohesionVector + separationVector;
        }

        /// <summary>
        /// Cancels 80% of the x and z steering gathered so far, plus the current velocity, when
        /// another agent blocks the spot ahead. It must be called after the forces it should damp.
        /// It also halves velocity directly when that agent is within MaxQueueRadius.
        /// </summary>
        private Vector3 DoQueue()
        {
            Vector3 finalVelocity = _movement.Velocity;
            Vector3 output = Vector3.zero;
            Movement neighbor = GetNeighborAhead();
            if (neighbor != null)
            {
                output.x = -_steering.x * 0.8f;
                output.z = -_steering.z * 0.8f;
                finalVelocity *= -1;
                // Example: steering (10,0,4) and velocity (2,0,1) give (-8,0,-3.2) + (-2,0,-1) =
                // (-10,0,-4.2).
                output += finalVelocity;

                if ((_movement.Position - neighbor.Position).sqrMagnitude <= _settings.MaxQueueRadius * _settings.MaxQueueRadius)
                {
                    _movement.Velocity *= 0.5f;
                }
            }
            
            return output;
        }

        /// <summary>
        /// Averages the offsets to neighbours within AvoidRadius and negates the result to point
        /// away, scaled by SeparationWeight. Unlike flocking separation, the result is not
        /// normalized, so its size follows the average offset.
        /// </summary>
        private Vector3 DoSeparation()
        {
            if(_movement.Neighbours.Count == 0)
                return Vector3.zero;

            Vector3 force = Vector3.zero;
            int count = 0;
            foreach(var n in _movement.Neighbours)
            {
                if(n == _movement)
                    continue;

                var diff = n.Position - _movement.Position;
                if(diff.magnitude <= _settings.AvoidRadius)
                {
                    // Coincident agents would add a zero offset, so a tiny random offset gives
                    // them a push in some direction.
                    if(diff.sqrMagnitude <= float.Epsilon)
                    {
                        diff = Random.insideUnitSphere * 0.01f;
                    }

                    force += diff;
                    count++;
                }
            }

            if(count > 0)
            {
                force /= count;
                force *= -1f;
            }

            return force * _settings.SeparationWeight;
        }

        /// <summary>
        /// Probes a point MaxQueueAhead along the current heading and returns the first neighbour,
        /// in list order, within MaxQueueRadius of that point. With zero velocity the probe sits on
        /// the agent itself.
        /// </summary>
        private Movement GetNeighborAhead()
        {
            Vector3 pos = _movement.Velocity;
            pos.Normalize();
            pos *= _movement.Settings.MaxQueueAhead;

            var target = _movement.Position + pos;
            foreach(var n in _movement.Neighbours)
            {
                if (n == _movement)
                    continue;

                if ((target - n.Position).sqrMagnitude <= _settings.MaxQueueRadius * _settings.MaxQueueRadius)
                    return n;
            }
		
            return null;
        }

        /// <summary>
        /// Feelers scale with the fraction of MaxSpeed in use. Example: velocity 3 with MaxSpeed 6
        /// gives timeScale 0.5, so ahead is 0.5 units out and halfAhead 0.25 units out.
        /// </summary>
        private Vector3 DoAvoidObstacles()
        {
            var normalizedVelocity = _movement.Velocity.normalized;
            var timeScale = _movement.Velocity.magnitude / _movement.MaxSpeed;
            var ahead = _movement.Position + normalizedVelocity * timeScale;
            var halfAhead = _movement.Position + normalizedVelocity * (timeScale * .5f);

            if(ahead.sqrMagnitude < float.Epsilon)
                return Vector3.zero;

            Movement threateningObstacle = FindMostThreateningObstacle(ahead, halfAhead);
            Vector3 force = Vector3.zero;
            if (threateningObstacle != null)
            {
                // The push points from the obstacle's centre toward the ahead point, and its
                // length is fixed at MaxAvoidForce.
                force = ahead - threateningObstacle.Position;
                force.Normalize();
                force *= _settings.MaxAvoidForce;
            }

            return force;
        }

        /// <summary>
        /// Wall-crossing candidate for GetWallAvoidTarget. A default value has Depth 0 and counts
        /// as empty, meaning no candidate yet.
        /// </summary>
        private readonly struct AvoidForce
        {
            public readonly Vector2 Hit;
            public readonly float Depth;
            public readonly Vector2 Normal;

            public AvoidForce(Vector2 hit, float depth, Vector2 normal)
            {
                Hit = hit;
                Depth = depth;
                Normal = normal;
            }

            public bool IsEmpty()
            {
                return Depth == 0 || Normal == Vector2.zero;
            }
        }

        /// <summary>
        /// Of all neighbours hit by either feeler point, keeps the one nearest the agent itself,
        /// not the one nearest the feeler.
        /// </summary>
        private Movement FindMostThreateningObstacle(Vector3 ahead, Vector3 halfAhead)
        {
            Movement mostThreatening = null;
            foreach(var obstacle in _movement.Neighbours)
            {
                if (obstacle == _movement)
                    continue;

                var collision = LineIntersectsCircle(ahead, halfAhead, obstacle);
                if (!collision)
                    continue;

                if (mostThreatening == null || 
                    (_movement.Position - obstacle.Position).sqrMagnitude < (_movement.Position - mostThreatening.Position).sqrMagnitude)
                {
                    mostThreatening = obstacle;
                }
            }

            return mostThreatening;
        }

        /// <summary>
        /// Tests only the two feeler points against the obstacle's own AvoidRadius, not this
        /// agent's radius.
        /// </summary>
        private bool LineIntersectsCircle(Vector3 ahead, Vector3 halfAhead, Movement obstacle)
        {
            bool collisionAhead = (obstacle.Position - ahead).magnitude <= obstacle.Settings.AvoidRadius;
            bool collisionHalfAhead = (obstacle.Position - halfAhead).magnitude <= obstacle.Settings.AvoidRadius;
            return collisionAhead || collisionHalfAhead;
        }

        /// <summary>
        /// Makes two passes over the walls. The first marks the agent stuck if a speed-scaled
        /// feeler along its heading crosses any wall. The second picks the nearest wall within
        /// AvoidWallFeelerScale. Within half that range it returns a push along the wall normal,
        /// away from the wall, with length AvoidWallFeelerScale. Otherwise, if stuck, it returns a
        /// unit vector along the wall in the direction of motion. Every other case returns zero.
        /// </summary>
        public Vector3 DoAvoidWall(List<Segment2> walls, Vector3 destination)
        {
            Vector2 currentDestination = _movement.currentDestination.ToVector2XZ();

            bool stuck = false;
            foreach(var wall in walls)
            {
                // calculate the future position of the character
                Vector2 velocity = _movement.VelocityXZ.normalized;
                // Example: half speed with AvoidRadius 2 and feeler scale 3 gives a feeler 0.5 × 2
                // × 3 = 3 units long.
                var timeScale = _movement.Velocity.magnitude / _movement.MaxSpeed;
                Vector2 ahead = velocity * (timeScale * _settings.AvoidRadius * _settings.AvoidWallFeelerScale);

                // if the path to that position crosses the wall, the character is 'stuck'
                if(Intersect.SegmentSegment(_movement.PositionXZ, _movement.PositionXZ + ahead, wall.a, wall.b))
                {
                    stuck = true;
                }
            }

            bool hasCollision = false;
            Segment2 seg = default;
            float minDist = float.MaxValue;
            Vector2 minPoint = Vector2.zero;
            foreach(var wall in walls)
            {
                // check the nearness of the wall
                var closestPoint = Closest.PointSegment(_movement.PositionXZ, wall);

                var dist = (_movement.PositionXZ - closestPoint).magnitude;
                if(dist < _movement.Settings.AvoidWallFeelerScale)
                {
                    // Ties within 0.01 units go to the wall whose centre is nearer the agent's
                    // current destination. If the stored wall is nearer, the new one is skipped.
                    if(hasCollision && Mathf.Abs(dist - minDist) < 0.01f)
                    {
                        var centerDist = (currentDestination - seg.Center).magnitude;
                        var wallCenterDist = (currentDestination - wall.Center).magnitude;
                        if(centerDist < wallCenterDist)
                            continue;
                        // Resetting lets the new wall win the dist < minDist test below, even when
                        // it is up to 0.01 farther away.
                        minDist = float.MaxValue;
                    }

                    if(dist < minDist)
                    {
                        hasCollision = true;
                        seg = wall;
                        minDist = dist;
                        minPoint = closestPoint;
                    }
                }
            }

            if(hasCollision)
            {
                // Get the direction of the wall
                Vector2 wallVec = seg.b - seg.a;

                // if the character is too close to the wall
                if(minDist < _movement.Settings.AvoidWallFeelerScale * 0.5f)
                {
                    // push the character in the direction of the normal
                    Vector2 normal = seg.Direction.normalized.Perp();

                    // flip the normal so it points away from the wall
                    if(Vector2.Dot(_movement.PositionXZ - minPoint, normal) < 0)
                        normal = -normal;

                    // apply the steering and to get out of the wall
                    return normal.ToVector3XZ() * _movement.Settings.AvoidWallFeelerScale;
                }
                // if we are confirmed 'stuck' and the wall is not 'too close'
                if(stuck)
                {
                    // slide along the wall in the direction the character is already moving
                    if(Vector2.Dot(wallVec, _movement.VelocityXZ) > 0)
                        return wallVec.normalized.ToVector3XZ();
                    else
                        return -wallVec.normalized.ToVector3XZ();
                }
            }
            
            // Also reached when no wall is in range, or when a wall is in range but neither too
            // close nor blocking the heading.
            return Vector3.zero;
        }

        /// <summary>
        /// Does nothing unless a Wall-layer collider overlaps a sphere of radius 2.4 around the
        /// agent or a sphere cast of that size toward Destination hits a collider within
        /// AvoidWallFeelerScale. It then sphere-casts thin feelers in XZ against walls. On the
        /// first hit it seeks a point 4 units off the wall along its normal and 3 units further
        /// along the heading, at full speed because the slowing radius is 0.
        /// </summary>
        private Vector3 GetWallAvoidForce()
        {
            var radius = 4f;
            
            if (!Physics.CheckSphere(_movement.Position, radius * 0.6f, LayerMask.GetMask("Wall")) &&
                !Physics.SphereCast(_movement.Position, radius * 0.6f, _movement.Destination - _movement.Position,
                    out var hit, _settings.AvoidWallFeelerScale))
            {
                return Vector3.zero; // No wall detected, no avoidance needed.
            }
            
            Vector2 velocity = _movement.VelocityXZ.normalized;
            var timeScale = _movement.Velocity.magnitude / _movement.MaxSpeed;
            var ahead = velocity * _settings.AvoidWallFeelerScale;
            var side = new Vector2(-velocity.y, velocity.x)* _settings.AvoidWallFellerSpread;

            var segments = new Segment2[5];
            segments[2] = new Segment2(_movement.PositionXZ, _movement.PositionXZ + (ahead + side) * 0.5f);
            segments[1] = new Segment2(_movement.PositionXZ, _movement.PositionXZ + (ahead - side) * 0.5f);
            segments[0] = new Segment2(_movement.PositionXZ, _movement.PositionXZ + ahead * 1.1f);

            for (int i = 0; i < segments.Length; i++)
            {
                if (Physics.SphereCast(segments[i].a.ToVector3XZ(), 0.1f, segments[i].Direction.ToVector3XZ(), out var hit1, segments[i].Length, LayerMask.GetMask("Wall")))
                {
                    // Example: a hit at (5,0,0) with normal (-1,0,0) and heading (0,1) in XZ gives
                    // the target (1,0,3).
                    var targ = hit1.point + hit1.normal * radius;
                    targ += velocity.ToVector3XZ() * 3;
                    return DoSeek(targ, 0, Vector3.zero);
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Casts side feelers at half the forward length, plus or minus the spread. For each
        /// crossing it records depth, the distance from the crossing to the feeler tip, and keeps
        /// the deepest, which is the crossing nearest the agent. The target is the crossing point
        /// moved AvoidWallFellerSpread along the wall normal. Returns false when nothing is
        /// crossed.
        /// </summary>
        public bool GetWallAvoidTarget(List<Segment2> walls, out Vector2 target)
        {
            target = Vector2.zero;
            AvoidForce avoid = default;

            Vector2 velocity = _movement.VelocityXZ.normalized;
            var timeScale = _movement.Velocity.magnitude / _movement.MaxSpeed;
            var ahead = velocity * (timeScale * _settings.AvoidRadius * _settings.AvoidWallFeelerScale);
            var side = new Vector2(-velocity.y, velocity.x) * _settings.AvoidWallFellerSpread;

            Segment2[] segments = new Segment2[3];
            segments[0] = new Segment2(_movement.PositionXZ, _movement.PositionXZ + (ahead * 0.5f + side));
            segments[1] = new Segment2(_movement.PositionXZ, _movement.PositionXZ + (ahead * 0.5f - side));

            Intersections.IntersectionSegmentSegment2 ray = default;

            for (int i = 0; i < segments.Length; i++)
            {
                Segment2 seg = segments[i];

                foreach (var wall in walls)
                {
                    if (!Intersect.SegmentSegment(wall, seg, out ray))
                        continue;
                    
                    var depth = (ray.PointA - seg.b).magnitude;

                    if (!avoid.IsEmpty() && depth < avoid.Depth)
                        continue;
                    
                    Vector2 posToDest = seg.b - seg.a;

                    Vector2 wallVec = wall.b - wall.a;
                    Vector2 nor = new Vector2(-wallVec.y, wallVec.x).normalized;

                    // Flips the normal to oppose the feeler direction, so the target lands on the
                    // agent's side of the wall.
                    if (Vector2.Dot(nor, posToDest) > 0)
                        nor = -nor;

                    avoid = new AvoidForce(ray.PointA, depth, nor);
                }
            }

            if (avoid.IsEmpty())
            {
                return false;
            }

            var dist = avoid.Normal * avoid.Depth;

            // Example: a crossing at (4,2) with normal (0,-1) and spread 1.5 gives the target
            // (4,0.5).
            target = avoid.Hit + avoid.Normal * _movement.Settings.AvoidWallFellerSpread;

            return true;
        }

        /// <summary>
        /// Predicted closest approach with one neighbour. The default value has no agent and counts
        /// as empty.
        /// </summary>
        private readonly struct AgentCollision
        {
            public readonly Movement Agent;
            public readonly float MinSeparation;
            public readonly float Distance;
            public readonly float TimeLeft;

            public AgentCollision(Movement agent, float minSeparation, float distance, float timeLeft)
            {
                Agent = agent;
                MinSeparation = minSeparation;
                Distance = distance;
                TimeLeft = timeLeft;
            }

            public bool IsEmpty() => Agent == null;
        }

        /// <summary>
        /// Predicts each neighbour's closest approach from relative motion and keeps the one that
        /// comes soonest. Example: this agent is still at the origin and the other is at (10,0,0)
        /// moving (-2,0,0). The dot product is 20 and the squared speed 4, so timeLeft is 5.
        /// minSeparation is 10 - 2 × 5 = 0, which counts as an immediate collision.
        /// </summary>
        private Vector3 DoAvoidVehicles()
        {
            AgentCollision collision = default;
            
            foreach (var otherAgent in _movement.Neighbours)
            {
                if (otherAgent == _movement)
                    continue;

                Vector3 relativePosition = _movement.Position - otherAgent.Position;
                Vector3 relativeVelocity  = otherAgent.Velocity - _movement.Velocity;
                float relativeSpeed = relativeVelocity.magnitude;
                float distance = relativePosition.magnitude;

                float relativeSpeedSq = relativeSpeed * relativeSpeed;
                if(relativeSpeedSq == 0f)
                    continue; // boids are parallel

                // Time until closest approach along the relative path. A value of zero or less
                // means the agents are already separating.
                float timeLeft = Vector3.Dot(relativePosition, relativeVelocity) / relativeSpeedSq;

                if(timeLeft <= 0f)
                    continue; // agent no longer approaching character

                float safetyDistance = _movement.Settings.AvoidRadius + otherAgent.Settings.AvoidRadius;
                float minSeparation = distance - relativeSpeed * timeLeft;
                if(minSeparation > safetyDistance)
                    continue; // no collision predicted
                
                // The soonest predicted collision wins, not the nearest agent.
                if (collision.IsEmpty() || timeLeft < collision.TimeLeft)
                {
                    collision = new AgentCollision(otherAgent, minSeparation, distance, timeLeft);
                }
            }

            if (collision.IsEmpty())
                return Vector3.zero;

            float safeDist = _movement.Settings.AvoidRadius + collision.Agent.Settings.AvoidRadius;
            bool tooClose = collision.Distance < safeDist;
            bool immediateCollision = collision.MinSeparation <= 0f;
            
            Vector3 targetDir;

            // steer to position that avoids immediate collision, otherwise steer away from their future position
            if(tooClose || immediateCollision)
            {
                // When already overlapping or about to collide, steers straight away from the
                // other agent's current position.
                targetDir = _movement.Position - collision.Agent.Position;
            }
            else
            {
                // Otherwise steers away from where the other agent will be at the moment of
                // closest approach.
                targetDir = _movement.Position + _movement.Velocity * collision.TimeLeft
                            - (collision.Agent.Position + collision.Agent.Velocity * collision.TimeLeft);
            }

            // Scaling by Acceleration over the length makes the returned force's length equal
            // Acceleration.
            float avoidStr = _movement.Acceleration / targetDir.magnitude;

            return targetDir * avoidStr;
        }


        public void ApplySteeringForce() =>
            ApplySteeringForce(_settings.MaxSteeringForce);

        /// <summary>
        /// The cap is per step. Example: MaxSteeringForce 20 and a delta time of 0.05 limit the
        /// velocity change to 1 unit. The sum is cleared afterwards, so forces never carry over to
        /// the next step.
        /// </summary>
        public void ApplySteeringForce(float maxSteeringForce)
        {
            Vector3 initialVelocity = _movement.Velocity;
            _steering = Vector3.ClampMagnitude(_steering,
                maxSteeringForce * TimeController.GameplayDeltaTime);

            initialVelocity += _steering;
            _movement.Velocity = Vector3.ClampMagnitude(initialVelocity, _movement.MaxSpeed);
            _steering = Vector3.zero;
        }
    }
}
