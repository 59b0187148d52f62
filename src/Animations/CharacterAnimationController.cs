/*
 * Abstract base class that drives a character's animations. Subclasses implement the movement,
 * combat and state calls. This class maps an employment to a work animation and keeps a Working
 * flag in step with a work-tool visual. Chopping, Demolishing, Building and Digging all funnel
 * into HandleWorkToolState unless an override skips the base call. So the last of those calls
 * decides both Working and the tool state.
 */
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using ScriptableObjectScripts.UI;
using UnityEngine;

namespace Animations
{
    public abstract class CharacterAnimationController : MonoBehaviour
    {
        [SerializeField] private CharacterTextureRandomizer characterTextureRandomizer;

        /// <summary>
        /// With the base work methods, this is true while the most recent work-animation call
        /// passed true.
        /// </summary>
        protected bool Working;
        
        public abstract void SetSpeed(float value);
        public abstract void SetAnimatorSpeed(float value);
        public abstract void Attack(ResourceID weapon);
        public abstract void Death();
        public abstract void SetOnGround(bool value);
        public abstract void SetInWater(bool value);
        public abstract void Climb(bool value);
        public abstract void Climbed();
        public abstract void HitByVehicle();
        public abstract void HaveBox(bool value);
        public abstract void SetAttackCooldown(bool isOnCooldown);
        public abstract void Taunt(bool value);

        /// <summary>
        /// Maps pistol to 1 and assault rifle to 2. Every other ResourceID maps to 0.
        /// </summary>
        protected int GetWeaponAnimationID(ResourceID resourceID)
        {
            switch (resourceID)
            {
                case ResourceID.eq_pistol:
                    return 1;
                case ResourceID.eq_assault_rifle:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Only the four listed employments react; any other value leaves the current animation as
        /// it is. Unemployed turns digging off, which in the base class also clears Working and the
        /// tool state.
        /// </summary>
        public void SetWorkAnimation(Employment employment)
        {
            switch (employment)
            {
                case Employment.Unemployed:
                    Digging(false);
                    break;
                case Employment.prof_builder:
                    Building(true);
                    break;
                case Employment.prof_scavenger:
                    Chopping(true);
                    break;
                case Employment.prof_farmer:
                    Digging(true);
                    break;
            }
        }
        
        /// <summary>
        /// Turns all four work animations off. In the base class each call sets Working to false,
        /// so the order does not matter there.
        /// </summary>
        public void StopWorkAnimation()
        {
            Digging(false);
            Building(false);
            Chopping(false);
            Demolishing(false);
        }

        public virtual void Chopping(bool value)
        {
            HandleWorkToolState(value);
        }
        
        public virtual void Demolishing(bool value)
        {
            HandleWorkToolState(value);
        }
        
        public virtual void Building(bool value)
        {
            HandleWorkToolState(value);
        }
        
        public virtual void Digging(bool value)
        {
            HandleWorkToolState(value);
        }
        
        public virtual void HideUnderground(bool value)
        {
        }

        /// <summary>
        /// The texture randomizer is optional. Unity's null check on the component skips the tool
        /// update when none is assigned.
        /// </summary>
        private void HandleWorkToolState(bool value)
        {
            Working = value;
            
            if (characterTextureRandomizer)
            {
                characterTextureRandomizer.SetWorkToolState(value);
            }
        }
    }
}
