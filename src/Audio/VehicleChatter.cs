/*
 * Drives a vehicle's engine and door sounds, choosing a path on each call by
 * FmodHelper.UnityAudioDisabled. When it is true, the code uses an FMOD event instance attached to
 * the vehicle with an RPM parameter, plus one-shot exit, acceleration and break events. Otherwise
 * it uses the base class audioSource with clips from SoundEffectsHandler, sequenced by coroutines.
 * InitVehicleChatter must run first, because it sets the config, wait object, handler and FMOD
 * instance that every other method uses.
 */
using System.Collections;
using Controllers.Time;
using Gameplay.Vehicles;
using Gameplay.Vehicles.Collision;
using UnityEngine;

namespace Audio {
    public class VehicleChatter : GroupAudioChatter {
        private float _vehicleMaxVelocity;
        private VehicleType _vehicleType;
        private WaitForSeconds _waitForSeconds;
        private VehiclesConfig _vehiclesConfig;
        private const float parkingVelocity = 8.3f;
        private const float startingPitch = .75f;
        private FMOD.Studio.EventInstance _engineStartEvent;
        private Transform _vehicleTransform;
        
        private const string motorSpeedParam = "RPMParameter";
        
        private const string vehicleExitPath = "event:/Objects/Vehicles/V_Exit";
        private const string vehicleAccelerationPath = "event:/Objects/Vehicles/V_Acceleration";
        private const string vehicleBreakPath = "event:/Objects/Vehicles/V_Break";
        
        public void InitVehicleChatter(VehicleType vehicleType, float maxVelocity, VehiclesConfig vehiclesConfig,
            SoundEffectsHandler soundEffectsHandler, Transform vehicleTransform) {
            
            SetSoundEffectsHandler(soundEffectsHandler);
            _vehicleType = vehicleType;
            _vehicleMaxVelocity = maxVelocity;
            _vehiclesConfig = vehiclesConfig;
            // Reused by every StartEngineCor run and fixed to startStopTime as read here, while
            // StopEngineCor reads the config each time.
            _waitForSeconds = new WaitForSeconds(_vehiclesConfig.startStopTime);
            SoundEffectsHandler.LoadVehicleEngineSound(_vehicleType);
            _vehicleTransform = vehicleTransform;
            _engineStartEvent = FmodHelper.CreateEventInstanceAndAttach("Objects/Vehicles/V_Vehicle", vehicleTransform);
        }
        
        protected override void OnDestroy() {
            FmodHelper.StopAndRelease(_engineStartEvent, FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        public void PlayEngineSound() {
            if (FmodHelper.UnityAudioDisabled) {
                _engineStartEvent.setParameterByName(motorSpeedParam, 1f);
                _engineStartEvent.start();
            }
            else {
                StartCoroutine(StartEngineCor());   
            }
        }

        public void VehicleStopped() {
            SetVehicleVelocity(0f);
            FmodHelper.PlayOneShotAttached(vehicleBreakPath, _vehicleTransform);
        }
        
        public void PlayAccelerationSound() {
            FmodHelper.PlayOneShotAttached(vehicleAccelerationPath, _vehicleTransform);
        }

        /// <summary>
        /// On the FMOD path the RPM parameter is the speed as a percentage of the maximum, clamped
        /// to 1..100: with a maximum of 20, a speed of 5 gives 25, 0 gives 1 and 30 gives 100.
        /// </summary>
        public void SetVehicleVelocity(float currentVelocity) {
            if (FmodHelper.UnityAudioDisabled) {
                _engineStartEvent.setParameterByName(motorSpeedParam,
                    Mathf.Clamp(100f * currentVelocity / _vehicleMaxVelocity, 1, 100));
                return;
            }
            audioSource.pitch = VelocityToPitch(currentVelocity);
        }

        public void StopEngineSound() {
            if (FmodHelper.UnityAudioDisabled) {
                _engineStartEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                FmodHelper.PlayOneShotAttached(vehicleExitPath, _vehicleTransform);
            }
            else {
                StartCoroutine(StopEngineCor());   
            }
        }

        /// <summary>
        /// Gives a sawtooth per gear. The range above parkingVelocity is split into gearsNumber
        /// equal spans, and within each span the pitch rises linearly from minEnginePitch toward
        /// maxEnginePitch. Example: max 28.3, 4 gears, pitch 0.8 to 1.3, so each span is 5; a speed
        /// of 20 gives 19.8-8.3=11.5, and 11.5 mod 5 = 1.5, so the pitch is 0.95. The 0.99 factor
        /// keeps top speed short of a wrap: 20 mod 5 would give 0 and the minimum pitch, while
        /// 19.72 mod 5 gives about 1.27.
        /// </summary>
        private float VelocityToPitch(float currentVelocity) {
            var pitch = (_vehiclesConfig.maxEnginePitch - _vehiclesConfig.minEnginePitch) / 
                        ((_vehicleMaxVelocity - parkingVelocity) / _vehiclesConfig.gearsNumber) * 
                        (Mathf.Max(0f, currentVelocity * .99f - parkingVelocity) % ((_vehicleMaxVelocity - parkingVelocity) 
                         / _vehiclesConfig.gearsNumber)) + _vehiclesConfig.minEnginePitch;
            return pitch;
        }

        /// <summary>
        /// Plays the door open and close sounds, then the startup one-shot, then waits
        /// startStopTime, then loops the engine clip at startingPitch.
        /// </summary>
        private IEnumerator StartEngineCor() {
            yield return DoorSoundCor();
            audioSource.PlayOneShot(SoundEffectsHandler.VehicleEngineStartup);
            yield return _waitForSeconds;
            audioSource.clip = SoundEffectsHandler.GetVehicleEngineClip(_vehicleType, this);
            audioSource.loop = true;
            audioSource.pitch = startingPitch;
            audioSource.Play();
        }

        /// <summary>
        /// Pitch eases toward 0.2 over startStopTime, advanced by TimeController.GameplayDeltaTime
        /// rather than real time.
        /// </summary>
        private IEnumerator StopEngineCor() {
            var time = 0f;
            var initialPitch = audioSource.pitch;
            while (time < _vehiclesConfig.startStopTime) {
                audioSource.pitch = Mathf.Lerp(initialPitch, .2f, time / _vehiclesConfig.startStopTime);
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }
            audioSource.Stop();
            audioSource.loop = false;
            audioSource.pitch = 1;
            yield return DoorSoundCor();
            // Cancels other coroutines on this component, such as a start sequence still running.
            StopAllCoroutines();
            audioSource.Stop();
        }

        /// <summary>
        /// Each clip is waited out by summing gameplay delta time up to its length, so the close
        /// sound starts only after the open sound.
        /// </summary>
        private IEnumerator DoorSoundCor() {
            var time = 0f;
            audioSource.PlayOneShot(SoundEffectsHandler.VehicleDoorOpen);
            while (time < SoundEffectsHandler.VehicleDoorOpen.length) {
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }

            time = 0f;
            audioSource.PlayOneShot(SoundEffectsHandler.VehicleDoorClose);
            while (time < SoundEffectsHandler.VehicleDoorClose.length) {
                time += TimeController.GameplayDeltaTime;
                yield return null;
            }
        }
    }
}
