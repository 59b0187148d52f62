/*
 * Builds a chain of wall pieces while the player drags from a start point to the cursor. Start
 * creates the first piece and records its full length as the block size, and UpdateOriginPoint
 * snaps the start while that is still allowed. The first call to Update locks the start; each
 * Update then recomputes the end, splits the run into block-sized pieces with a scaled last piece,
 * validates them and marks them. End either starts construction on every piece or destroys them,
 * and then clears the list. The cheat CreateWall runs the same Start, origin, Update and End
 * sequence in one call with validation switched off.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Gameplay.Buildings;

namespace Gameplay.Rebuilding.Walls
{
    [UsedImplicitly]
    public class WallConstructor
    {
        private readonly Wall.Factory _factory;
        private readonly WorkersRadio _workersRadio;
        private readonly WallConfig _wallConfig;
        [Inject] private GameKeysController _gameKeysController;

        public bool Valid { get; private set; }
        /// <summary>
        /// Number of blocks the current run covers, including the fraction of the last one; reset
        /// to 0 by End.
        /// </summary>
        public float WallParts { get; private set; }
        public bool Constructing => _walls.Count > 0;

        /// <summary>
        /// X scale given to the first piece in Start, so it shows as a thin sliver until Update
        /// stretches it.
        /// </summary>
        private const float _initialXWallSize = 0.03f;
        private Vector3 _start, _end;
        /// <summary>
        /// World length of one unscaled piece, taken from the first piece in Start before it is
        /// shrunk.
        /// </summary>
        private float _blockSize;
        private PlaceableObjectDraft _draft;
        /// <summary>
        /// Structures the start and end snapped to; IsValid uses them to exempt buildings from the
        /// overlap check and to test joint angles against walls.
        /// </summary>
        private Structure _startPrevious, _endNext;
        private readonly List<Wall> _walls = new List<Wall>();
        private readonly Collider[] _wallsBuffer = new Collider[10];
        private Vector3 Direction => (_end - _start).normalized;

        #region Состояния

        /// <summary>
        /// Cleared by the first Update and restored by Start, so the origin can only move before
        /// dragging begins.
        /// </summary>
        private bool _canUpdateOriginPoint = true;
        /// <summary>
        /// Cleared only during the cheat CreateWall, which makes IsValid pass.
        /// </summary>
        private bool _validatePosition = true;

        #endregion

        public WallConstructor(Wall.Factory factory, WorkersRadio workersRadio, WallConfig wallConfig)
        {
            _factory = factory;
            _workersRadio = workersRadio;
            _wallConfig = wallConfig;
        }

        public void Start(PlaceableObjectDraft placeableObjectDraft)
        {
            Valid = false;
            _draft = placeableObjectDraft;
            _walls.Add(CreateWall());
            // Must be read before the scale is shrunk below, since SizeX includes the X scale.
            _blockSize = _walls[0].SizeX;
            _walls[0].transform.localScale = _walls[0].transform.localScale.SetX(_initialXWallSize);
            _canUpdateOriginPoint = true;
            _startPrevious = null;
            _endNext = null;
        }

        public void UpdateOriginPoint()
        {
            if (!_canUpdateOriginPoint)
            {
                Debug.LogWarning("Can't update origin point");
                return;
            }

            var snapInfo = GetPlacePosition(_wallConfig.originPointSnapRange);
            SetOriginInfo(snapInfo);
        }

        private void SetOriginInfo(Wall.SnapInfo snapInfo)
        {
            _start = snapInfo.SnapPosition;
            _startPrevious = snapInfo.SnapStructure;
            // Moves the first piece along with the snapped origin.
            if (_walls.Count != 0) _walls[0].transform.position = _start;
        }

        public void Update()
        {
            var snapInfo = GetPlacePosition(_wallConfig.endPointSnapRange);
            Update(snapInfo);
        }

        private void Update(Wall.SnapInfo snapInfo)
        {
            _canUpdateOriginPoint = false;
            _end = snapInfo.SnapPosition;
            _endNext = snapInfo.SnapStructure;
            var segment = new Segment3(_start, _end);
            float totalLength = segment.Length;
            // Splits the run: length 8.8 with block 4 gives count 3, leftover 0.8 and last scale
            // 0.2, so WallParts is 2.2; since 0.2 is under 0.3, the short tail is merged, leaving
            // 2 pieces with the last at scale 1.2.
            var left = totalLength % _blockSize;
            var count = Mathf.CeilToInt(totalLength / _blockSize);
            count = Mathf.Max(1, count);
            var lastWallScale = left / _blockSize;
            WallParts = count - 1 + lastWallScale;
            if (count > 1 && lastWallScale < 0.3f)
            {
                count -= 1;
                lastWallScale++;
            }

            // Turns the pieces so their local -X follows the drag direction, matching Wall
            // segments, which run from the pivot toward -right.
            var rotation = Quaternion.LookRotation(segment.Direction) * Quaternion.Euler(0, 90, 0);

            Valid = IsValid();
            // Adds or destroys pieces at the end of the list until its size matches count.
            while (_walls.Count != count)
            {
                if (_walls.Count > count)
                {
                    Object.Destroy(_walls[^1].gameObject);
                    _walls.RemoveAt(_walls.Count - 1);
                }
                else
                {
                    _walls.Add(CreateWall());
                }
            }

            for (var i = 0; i < _walls.Count; i++)
            {
                _walls[i].transform.rotation = rotation;
                // Pieces sit one block apart along the run, each set to the terrain height at its
                // position.
                var position = segment.a + segment.Direction * (i * _blockSize);
                position.y = Terrain.activeTerrain.SampleHeight(position);
                _walls[i].transform.position = position;

                if (i == _walls.Count - 1)
                {
                    // Only the last piece is scaled to the remainder; its icon gets the inverse X
                    // scale to stay undistorted, which is skipped at scale 0 to avoid dividing by
                    // zero.
                    var scale = _walls[_walls.Count - 1].transform.localScale;
                    _walls[_walls.Count - 1].transform.localScale = scale.SetX(lastWallScale);
                    if(_walls[_walls.Count-1].transform.localScale.x>0)
                    {
                        var scaleIcon = _walls[_walls.Count - 1].StructureIcon.transform.localScale;
                        _walls[_walls.Count - 1].StructureIcon.SetLocalScale(new Vector3(1f / _walls[_walls.Count - 1].transform.localScale.x, scaleIcon.y, scaleIcon.z));
                    }
                }
                else
                {
                    // Other pieces return to full size in case they were the last piece in an
                    // earlier Update.
                    _walls[i].transform.localScale = Vector3.one;
                    _walls[i].StructureIcon.SetLocalScale(Vector3.one);
                }

                if (!Valid)
                {
                    // Every piece shows the validity of the run as a whole.
                    _walls[i].Markable.MarkInvalid(this);
                }
                else
                {
                    _walls[i].Markable.MarkValid(this);
                }
            }
        }

        #region Логика невалидности позиции

        /// <summary>
        /// Условия невалидности
        /// - Мы размещаем стену на другом объекте
        /// - Есть объекты на которые мы встаем, кроме объектов к которым прицепляемся
        /// - размер стены меньше размера одного кусочка стены
        /// - в сторону прошлой стены угол меньше чем нужно или в сторону след стены больше чем нужно
        /// </summary>
        public bool IsValid()
        {
            if(!_validatePosition) return true;
            var valid = true;
            
            // The colliders of buildings at either end are passed to each piece's position check;
            // walls snapped to are not.
            Collider startPrevious = _startPrevious is Building ? _startPrevious.Collider : null;
            Collider endNext = _endNext is Building ? _endNext.Collider : null;
            foreach (var wall in _walls)
            {
                if (wall.IsInValidPosition(new[] { startPrevious, endNext }) == false)
                {
                    valid = false;
                }
            }

            // A single piece shorter than minSizeOfOneWall is rejected, whatever the overlap
            // result.
            if (_walls.Count == 1 && _walls[0].SizeX < _wallConfig.minSizeOfOneWall) return false;

            if (_startPrevious is IWall start)
            {
                // Dot of the run direction with the direction from the previous wall's center to
                // the start; with maxAngel 0.7, a dot at or below -0.7 (an angle of about 134° or
                // more) is rejected.
                var dot = Vector3.Dot(
                    (_start - start.Segment.Center).normalized,
                    Direction
                );
                if (dot <= -_wallConfig.maxAngel)
                    return false;
            }

            if (_endNext is IWall end)
            {
                // The end check mirrors it: the direction from the next wall's center to the end
                // must not align with the run direction at maxAngel or more.
                var dot = Vector3.Dot(
                    (_end - end.Segment.Center).normalized,
                    Direction
                );
                if (dot >= _wallConfig.maxAngel)
                    return false;
            }

            return valid;
        }

        #endregion

        private Wall CreateWall()
        {
            // Every new piece spawns at the current start with no rotation; Update then places and
            // rotates it.
            return _factory.Create(_draft.Prefab, _start, Quaternion.identity);
        }

        #region Построение в Cheat

        public void CreateWall(Vector3 start, Vector3 end, PlaceableObjectDraft draft, float snapRange, List<IWall> ignoredWalls = null)
        {
            CreateWall(start, end, draft, snapRange, null, ignoredWalls);
        }

        /// <summary>
        /// Построение плиток в читах.
        /// </summary>
        public void CreateWall(Vector3 start, Vector3 end, PlaceableObjectDraft draft, float snapRange, List<Wall> result, List<IWall> ignoredWalls = null, bool isGenerated = false)
        {
            result?.Clear();

            // Validation stays off through Start, Update and End, and is turned back on at each
            // exit.
            _validatePosition = false;

            if (draft.PlaceableObjectType != PlaceableObjectType.Wall)
            {
                Debug.LogError("Wrong draft type passed to CreateWall");
                _validatePosition = true;
                return;
            }

            Start(draft);
            // Both ends snap only to wall and gate endpoints within snapRange, not to buildings.
            SetOriginInfo(Wall.SnapPositionToWallsNonAlloc(start, snapRange, _wallsBuffer, ignoredWalls));
            Update(Wall.SnapPositionToWallsNonAlloc(end, snapRange, _wallsBuffer, ignoredWalls));
            // Copied before End, which clears the internal list.
            result?.AddRange(_walls);
            // Starts construction and completes it at once.
            End(true, true);
            if (isGenerated && result != null)
            {
                foreach (var wall in result)
                {
                    wall.MarkAsGenerated();
                }
            }

            _validatePosition = true;
        }

        #endregion

        #region Логика привязки и поиска объектов

        private Wall.SnapInfo GetPlacePosition(float rangeFromWall)
        {
            var point = GameInput.GameCursor.GetWorldMousePosition();

            // Holding Control places the point exactly at the cursor, with no snapping.
            if (_gameKeysController.IsControlPressed)
            {
                return new Wall.SnapInfo(point, null);
            }


            // Wall endpoints take priority; the pieces being placed are ignored so the run cannot
            // snap to itself.
            var snapInfo = Wall.SnapPositionToWallsNonAlloc(point, rangeFromWall, _wallsBuffer, _walls);
            if (!snapInfo.SnapStructure.IsNull()) return snapInfo;

            // Before dragging, the start snaps to the nearest building found by rays cast around
            // the cursor.
            if (_canUpdateOriginPoint)
                return new Wall.SnapInfo(Wall.SnapStartPositionToBuildings(point, rangeFromWall, _wallConfig.offsetFromBuilding, out var structure),structure);

            // While dragging, a ray from the start toward the cursor, reaching rangeFromWall past
            // it, snaps the end short of the first building hit.
            var startToPointDir = point - _start;
            if (Wall.SnapEndPositionToBuildings(_start, startToPointDir.normalized, startToPointDir.magnitude + rangeFromWall,
                _wallConfig.offsetFromBuilding, out var endPosition, out var endStructure))
                return new Wall.SnapInfo(endPosition, endStructure);

            return new Wall.SnapInfo(point, null);
        }
        
        private Wall.SnapInfo SnapToWalls(Vector3 point, float rangeFromWall)
        {
            return Wall.SnapPositionToWallsNonAlloc(point, rangeFromWall, _wallsBuffer, _walls);
        }

        #endregion

        public void End(bool build, bool immediately = false)
        {
            for (var i = 0; i < _walls.Count; i++)
            {
                if (build)
                {
                    if (i == _walls.Count - 1)
                    {
                        // Only the last piece reports completion to the workers radio.
                        _walls[i].StartBuilding(_draft, _workersRadio.SayBuildingBuilt);
                        if (immediately)
                        {
                            _walls[i].BuildWork.BuildImmediately();
                        }
                    }
                    else
                    {
                        _walls[i].StartBuilding(_draft);
                        if (immediately)
                        {
                            _walls[i].BuildWork.BuildImmediately();
                        }
                    }
                }
                else
                {
                    // With build false, every piece is discarded.
                    Object.Destroy(_walls[i].gameObject);
                }
            }

            WallParts = 0f;
            // Emptying the list makes Constructing false.
            _walls.Clear();
        }
    }
}
