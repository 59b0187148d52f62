/*
 * Climb state. It starts on the ground below a climb point, raises the character each frame until
 * it reaches that height, then reports Climbed. Initialize must supply the point and rotation
 * before the state starts.
 */
using Controllers.Time;
using Core.States;
using UnityEngine;

namespace Gameplay.Units.Characters.States
{
    public class ClimbState : CharacterState
    {
        public bool Climbed { get; private set; }

        private readonly Character _character;

        private Vector3 _climbPoint;
        private Quaternion _lookAtRotation;

        public ClimbState(Character character) : base(character)
        {
            _character = character;
        }

        public void Initialize(Vector3 point, Quaternion lookAtRotation)
        {
            _climbPoint = point;
            _lookAtRotation = lookAtRotation;
        }

        public override StateType Type => StateType.Climb;

        public override void OnStart()
        {
            Climbed = false;
            _character.AnimationController.Climb(true);

            // The character starts at ground height 0 below the point, facing the given rotation.
            _character.Movement.Teleport(new Vector3(_climbPoint.x, 0f, _climbPoint.z), true);
            _character.transform.rotation = _lookAtRotation;
        }

        public override void Execute()
        {
            var characterTransform = _character.transform;

            if(characterTransform.position.y < _climbPoint.y)
            {
                // The rise rate is a fifth of the maximum speed. For example, a MaxSpeed of 10 and
                // a delta time of 0.02 give 0.04 per frame.
                characterTransform.Translate(Vector3.up * (TimeController.GameplayDeltaTime * _character.Movement.MaxSpeed * 0.2f));
            }
            else
            {
                Climbed = true;
                // Once the character reaches the height, this runs on every Execute until the
                // state ends.
                _character.AnimationController.Climbed();
            }
        }

        public override void OnEnd()
        {
            _character.AnimationController.Climb(false);
        }
    }
}
