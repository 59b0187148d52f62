/*
 * Forwards the CharacterAnimationController calls to a Unity Animator as parameter writes, using
 * hashes computed once from the parameter names. Awake turns the component off when no Animator is
 * assigned, and every write through the private setters checks enabled first, so a missing
 * Animator makes those calls do nothing. Each instance also gets a random animation set index and
 * cycle offset in Awake.
 */
using System;
using Animations;
using Gameplay.GameResources;
using UnityEngine;
using Random = UnityEngine.Random;

public class UnityAnimationCharacterController : CharacterAnimationController
{
    private static readonly int s_set = Animator.StringToHash("Set");
    private static readonly int s_cycleOffset = Animator.StringToHash("CycleOffset");
    private static readonly int s_attack = Animator.StringToHash("Attack");
    private static readonly int s_death = Animator.StringToHash("Death");
    private static readonly int s_moving = Animator.StringToHash("Moving");
    private static readonly int s_onGround = Animator.StringToHash("OnGround");
    private static readonly int s_climb = Animator.StringToHash("Climb");
    private static readonly int s_hitByVehicle = Animator.StringToHash("HitByVehicle");
    private static readonly int _climbedId = Animator.StringToHash("Climbed");
    
    private static readonly int HaveBoxID = Animator.StringToHash("HaveBox");
    private static readonly int WeaponID = Animator.StringToHash("WeaponID");
    private static readonly int InWaterID = Animator.StringToHash("InWater");
    private static readonly int AttackCooldownID = Animator.StringToHash("AttackCooldown");
    private static readonly int TauntID = Animator.StringToHash("Taunt");
    private static readonly int HideUndergroundID = Animator.StringToHash("HideUnderground");
    public static int ChoppingID = Animator.StringToHash("Chopping");
    public static int DemolishingID = Animator.StringToHash("Demolishing");
    public static int BuildingID = Animator.StringToHash("Building");
    public static int DiggingID = Animator.StringToHash("Digging");
    
    [SerializeField]
    private Animator animator;
    
    public Animator Animator => animator;
    
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the set index is 0 to 3;
    /// Random.value gives an offset from 0 to 1. These run after enabled is set, so with no
    /// Animator they are skipped.
    /// </summary>
    private void Awake()
    {
        enabled = animator != null;

        if (animator != null)
        {
            // Keeps parameter values and state while the Animator is disabled, so the random set
            // and offset survive the object being turned off and on.
            animator.keepAnimatorStateOnDisable = true;
        }
        
        SetAnimationSet(Random.Range(0, 4));
        SetCycleOffset(Random.value);
    }

    public void SetAnimationSet(int index)
    {
        SetInteger(s_set, index);
    }
    
    public void SetCycleOffset(float value)
    {
        SetFloat(s_cycleOffset, value);
    }    
    
    public override void SetSpeed(float value)
    {
        // Uses the same 0.1 threshold as the mesh controller's running check.
        SetBool(s_moving, value > 0.1f);
    }
    public override void SetAnimatorSpeed(float value)
    {
        if (animator != null)
        {
            animator.speed = value;
        }
    }

    public override void Attack(ResourceID weapon)
    {
        SetInteger(WeaponID, GetWeaponAnimationID(weapon));
        
        SetTrigger(s_attack);
    }

    public override void Death()
    {
        SetBool(s_moving, false);
        SetTrigger(s_death);
    }

    public override void SetOnGround(bool value)
    {
        SetBool(s_onGround, value);
    }

    public override void SetInWater(bool value)
    {
        SetBool(InWaterID, value);
    }

    public override void Climb(bool value)
    {
        SetBool(s_climb, value);
    }

    public override void HideUnderground(bool value)
    {
        SetBool(HideUndergroundID, value);
    }
    
    public override void Climbed()
    {
        SetTrigger(_climbedId);
    }

    public override void HitByVehicle()
    {
        SetTrigger(s_hitByVehicle);
    }

    public override void Taunt(bool value)
    {
        SetBool(TauntID, value);
    }
    
    public override void Chopping(bool value)
    {
        base.Chopping(value);
        
        SetBool(ChoppingID, value);
    }
    
    public override void Demolishing(bool value)
    {
        base.Demolishing(value);
        SetBool(DemolishingID, value);
    }
    
    public override void Building(bool value)
    {
        base.Building(value);
        SetBool(BuildingID, value);
    }
    
    public override void Digging(bool value)
    {
        base.Digging(value);
        SetBool(DiggingID, value);
    }
    
    /// <summary>
    /// Unlike the four work actions, this does not call the base method.
    /// </summary>
    public override void HaveBox(bool value)
    {
        SetBool(HaveBoxID, value);
    }

    /// <summary>
    /// Written as 1 or 0 to a float parameter, and gated on the Animator being assigned rather than
    /// on enabled, so it still writes while the component is disabled.
    /// </summary>
    public override void SetAttackCooldown(bool isOnCooldown)
    {
        if (animator != null)
        {
            animator.SetFloat(AttackCooldownID, isOnCooldown ? 1 : 0);
        }
    }


    #region Animator Commands

    /// <summary>
    /// All these setters depend on IsEnable, which reads the MonoBehaviour enabled flag set in
    /// Awake; anything else that disables the component also silences them.
    /// </summary>
    private void SetInteger(int id, int value)
    {
        if (IsEnable())
        {
            animator.SetInteger(id, value);
        }
    }
    
    private void SetFloat(int id, float value)
    {
        if (IsEnable())
        {
            animator.SetFloat(id, value);
        }
    }

    private void SetBool(int id, bool value)
    {
        if (IsEnable())
        {
            animator.SetBool(id, value);
        }
    }

    private void SetTrigger(int id)
    {
        if (IsEnable())
        {
            animator.SetTrigger(id);
        }
    }

    private bool IsEnable()
    {
        return enabled;
    }

    #endregion

    #region Editor

    /// <summary>
    /// Editor callback that fills a missing Animator from the same GameObject when the component is
    /// edited.
    /// </summary>
    private void OnValidate()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }

    #endregion

    #region For Old GameplayInterface

    /// <summary>
    /// Compares the tag of the current state on layer 0; unlike the setters it reads the Animator
    /// directly, without the enabled gate.
    /// </summary>
    public bool IsAnimationPlaying(int animationTagHash)
    {
        return animator.GetCurrentAnimatorStateInfo(0).tagHash == animationTagHash;
    }

    #endregion
}
