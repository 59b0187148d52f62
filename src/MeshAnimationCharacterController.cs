/*
 * Drives a character's baked mesh animations by playing named clips on a MeshAnimatorBase in
 * response to the CharacterAnimationController calls. One-shot clips such as attacks, box pickup
 * and swimming attacks chain into a follow-up clip through the animator's finished event, and
 * attacks set a fighting flag that keeps movement updates from replacing that follow-up with plain
 * idle. Running picks its clip from the last attack weapon, then water, then box state. Ground,
 * climb, vehicle hit, cooldown and taunt calls do nothing here.
 */
using Animations;
using Gameplay.GameResources;
using FSG.MeshAnimator;
using UnityEngine;

/// <summary>
/// Mesh Animator by FSG Animation
/// https://assetstore.unity.com/packages/tools/animation/mesh-animator-44574
/// </summary>
public class MeshAnimationCharacterController : CharacterAnimationController
{
    [SerializeField] private MeshAnimatorBase meshAnimator;

    private const string IdleAnimName = "anim_human_idle";
    private const string IdlePistolAnimName = "anim_human_idle_pistol";
    private const string IdleAssaultRifleAnimName = "anim_human_idle_assault_rifle";
    private const string AttackDefaultAnimName = "anim_human_fight_melee";
    private const string AttackPistolAnimName = "anim_human_shoot_pistol";
    private const string AttackAssaultRifleAnimName = "anim_human_shoot_assault_rifle";
    private const string RunningDefaultAnimName = "anim_human_running";
    private const string RunningResourcesAnimName = "anim_human_running_resources";
    private const string RunningRiffleAnimName = "anim_human_running_riffle";
    private const string SwimmingAnimName = "anim_inf_human_swimming2";
    private const string SwimmingAttackAnimName = "anim_inf_human_swimming_attack";
    private const string DemolishingAnimName = "anim_human_gather_metal";
    private const string FarmingAnimName = "anim_human_farming";
    private const string CuttingTreeAnimName = "anim_human_cutting_tree_axe";
    private const string PickupBoxAnimName = "anim_human_pickup_box";
    private const string DeathAnimName = "anim_inf_human_death_ground";

    private string _animationOnPreviousFinished;
    /// <summary>
    /// Remembers the weapon of the most recent Attack and is only ever set there, so after an
    /// assault rifle attack every later run uses the rifle run clip until an attack with another
    /// weapon.
    /// </summary>
    private ResourceID _lastAttackWeapon;
    private bool _inFighting;

    private void Awake()
    {
        meshAnimator.OnAnimationFinished += OnAnimationFinished;
    }

    private void OnDestroy()
    {
        meshAnimator.OnAnimationFinished -= OnAnimationFinished;
    }

    /// <summary>
    /// Resets both fields, then picks a follow-up: e.g. when anim_human_shoot_pistol ends, the
    /// pistol idle plays and _inFighting goes back to true, so a later SetSpeed(0) leaves that idle
    /// in place. Any other finished clip leaves _inFighting false and plays nothing.
    /// </summary>
    private void OnAnimationFinished(string finishedAnim)
    {
        _animationOnPreviousFinished = null; 
        _inFighting = false;
        switch (finishedAnim)
        {
            case AttackDefaultAnimName:
                _animationOnPreviousFinished = IdleAnimName;
                MarkAsInFighting();
                break;
            case AttackPistolAnimName:
                _animationOnPreviousFinished = IdlePistolAnimName;
                MarkAsInFighting();
                break;
            case AttackAssaultRifleAnimName:
                _animationOnPreviousFinished = IdleAssaultRifleAnimName;
                MarkAsInFighting();
                break;
            case PickupBoxAnimName:
                _animationOnPreviousFinished = RunningResourcesAnimName;
                break;
            case SwimmingAttackAnimName:
                _animationOnPreviousFinished = SwimmingAnimName;
                break;
        }

        if (!string.IsNullOrEmpty(_animationOnPreviousFinished))
        {
            PlayAnim(_animationOnPreviousFinished);
        }
    }

    private void MarkAsInFighting()
    {
        _inFighting = true;
    }
    
    private void PlayAnim(string animName)
    {
        if (IsNotInitialized())
        {
            return;
        }
        
        // A looping clip that is already current is left running; other clips, including a current
        // one-shot, are started again.
        if (IsCurrentAnimation(animName) && meshAnimator.currentAnimation.wrapMode == WrapMode.Loop)
        {
            return;
        }
        
        meshAnimator.Play(animName);
    }

    private bool IsNotInitialized()
    {
        return !meshAnimator.initialized;
    }

    private bool IsCurrentAnimation(string animName)
    {
        return meshAnimator.currentAnimation && meshAnimator.currentAnimation.IsName(animName);
    }
    
    /// <summary>
    /// Above 0.1 the run clip is chosen in priority order: rifle, swimming, carrying, default. At
    /// or below 0.1, idle plays only on land when neither working nor fighting; in water nothing
    /// changes.
    /// </summary>
    public override void SetSpeed(float value)
    {
        if (value > 0.1f)
        {
            if (_lastAttackWeapon == ResourceID.eq_assault_rifle)
            {
                PlayAnim(RunningRiffleAnimName);
                return;
            }
            if (_inWater)
            {
                PlayAnim(SwimmingAnimName);
                return;
            }
            if (_haveBox)
            {
                if (!IsCurrentAnimation(RunningResourcesAnimName))
                {
                    PlayAnim(RunningResourcesAnimName);
                }
                return;
            }
            PlayAnim(RunningDefaultAnimName);
        }
        else
        {
            if (!_inWater)
            {
                if (!Working && !_inFighting)
                {
                    PlayAnim(IdleAnimName);
                }
            }
        }
    }

    public override void SetAnimatorSpeed(float value)
    {
        meshAnimator.speed = value;
    }
    
    /// <summary>
    /// Pistol and assault rifle have their own clips; any other weapon uses the swimming attack in
    /// water and the melee clip on land. The weapon is stored afterwards for SetSpeed.
    /// </summary>
    public override void Attack(ResourceID weapon)
    {
        var animNames = weapon switch
        {
            ResourceID.eq_pistol => AttackPistolAnimName,
            ResourceID.eq_assault_rifle => AttackAssaultRifleAnimName,
            _ => _inWater ? SwimmingAttackAnimName : AttackDefaultAnimName,
        };
        PlayAnim(animNames);

        _lastAttackWeapon = weapon;
        MarkAsInFighting();
    }

    public override void Death()
    {
        PlayAnim(DeathAnimName);
    }

    /// <summary>
    /// Ground, climb and vehicle hit calls have no clip here and do nothing.
    /// </summary>
    public override void SetOnGround(bool value)
    {
    }

    private bool _inWater;
    public override void SetInWater(bool value)
    {
        _inWater = value;
    }

    public override void Climb(bool value)
    {
    }

    public override void Climbed()
    {
    }

    public override void HitByVehicle()
    {
    }

    public override void Chopping(bool value)
    {
        base.Chopping(value);
        if (value)
        {
            PlayAnim(CuttingTreeAnimName);
        }
    }

    public override void Demolishing(bool value)
    {
        base.Demolishing(value);
        if (value)
        {
            PlayAnim(DemolishingAnimName);
        }
    }

    /// <summary>
    /// Building reuses the tree cutting clip; passing false only updates the base state and leaves
    /// the clip running until another call replaces it.
    /// </summary>
    public override void Building(bool value)
    {
        base.Building(value);
        if (value)
        {
            PlayAnim(CuttingTreeAnimName);
        }
    }

    public override void Digging(bool value)
    {
        base.Digging(value);
        if (value)
        {
            PlayAnim(FarmingAnimName);
        }
    }

    private bool _haveBox;
    /// <summary>
    /// Picking up starts the one-shot pickup clip, which OnAnimationFinished follows with the
    /// carrying run; dropping only clears the flag.
    /// </summary>
    public override void HaveBox(bool value)
    {
        _haveBox = value;
        if (value)
        {
            PlayAnim(PickupBoxAnimName);
        }
    }

    public override void SetAttackCooldown(bool isOnCooldown)
    {
    }

    public override void Taunt(bool value)
    {
    }
}
