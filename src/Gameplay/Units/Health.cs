/*
 * Tracks a unit's current and maximum hit points, and only those two fields are written by
 * Json.NET. Every change funnels into SetHp, which raises OnHealthUpdated and re-arms the death
 * flag while alive. Subtraction and Kill then call InvokeOnDead to raise OnDeath.
 */
using System;
using Gameplay.GameResources;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Newtonsoft.Json;
using UnityEngine;

namespace Gameplay.Units
{
	/// <summary>
	/// Hp stays clamped to 0..max; OnDeath fires once per death and is re-armed whenever Hp is
	/// set above zero.
	/// </summary>
	public class Health
	{
		[JsonProperty]
		private float _maxHp;
		[JsonProperty]
		private float _health;
		
		private bool _onDeathInvoked;
		
		public event Action OnDeath;

		public event Action OnHealthUpdated;
		
		public event Action<SubtractionHpReason, float> OnHealthSubtracted;
		
		public event Action<float> OnHealthAdded;
		
		private const int DiffWithMaxHealth = 5;
		
		[JsonIgnore]
		public SubtractionHpReason LastDeathReason { get; private set; }

		[JsonIgnore]
		public bool IsMax => Mathf.Abs(_maxHp - _health) < 0.05f;
		
		[JsonIgnore]
		public bool IsMaxWithNoTolerance => _health == MaxHp;
		
		[JsonIgnore]
		public bool KilledByEnemy => IsDead() && LastDeathReason == SubtractionHpReason.Enemy;
		
		[JsonIgnore]
		public float Hp => _health;

		[JsonIgnore]
		public float MaxHp => _maxHp;

		public Health()
		{
		}
		
		public Health(float maxHp)
		{
			SetMaxHp(maxHp);
		}
		
		public void Kill()
		{
			// Subtracting twice the current Hp clamps to zero for any positive Hp, e.g. 40 minus
			// 80 gives 0; a Kill at zero still subtracts nothing and tries InvokeOnDead.
			SubtractHp(Hp * 2f, SubtractionHpReason.None, true);
		}

		public void SubtractHp(float amount, SubtractionHpReason subtractionReason, bool shouldInvokeOnDeath = true)
		{
			_health -= amount;
			SetHp(Mathf.Clamp(_health, 0f, _maxHp));
			// Handlers run after the clamped value is stored and receive the amount negated;
			// LastDeathReason is updated on every subtraction, lethal or not.
			OnHealthSubtracted?.Invoke(subtractionReason, -amount);
			LastDeathReason = subtractionReason;

			if (!shouldInvokeOnDeath)
			{
				return;
			}
			
			InvokeOnDead();
		}
		
		public bool CanBeKilled(float amount)
		{
			// amount is a fraction of max: with max 100, Hp 30 and amount 0.3, the result is 0, so
			// this returns true.
			return Mathf.Clamp(_health - _maxHp * amount, 0f, _maxHp) <= 0;
		}

		public void InvokeOnDead()
		{
			if (!IsDead() || _onDeathInvoked)
			{
				return;
			}

			_onDeathInvoked = true;
			OnDeath?.Invoke();
		}

		public void SubtractNormalizedHp(float normalizedAmount, SubtractionHpReason deathReason, bool shouldInvokeOnDeath = true)
		{
			SubtractHp(_maxHp * normalizedAmount, deathReason, shouldInvokeOnDeath);
		}

		public void AddHp(float amount)
		{
			_health += amount;
			SetHp(Mathf.Clamp(_health, 0f, _maxHp));
			OnHealthAdded?.Invoke(amount);
			
			if (!IsDead())
			{
				_onDeathInvoked = false;
			}
		}

		public void AddHp01(float ratio)
		{
			AddHp(ratio * _maxHp);
		}

		public void SetHp(float hp)
		{
			_health = hp;
			if (!IsDead())
			{
				_onDeathInvoked = false;
			}
			OnHealthUpdated?.Invoke();
		}
		
		public void SetMaxHp(float maxHp)
		{
			// Non-positive values are ignored; a valid new maximum also refills Hp to full.
			if (maxHp <= 0)
			{
				return;
			}

			_maxHp = maxHp;
			SetMaxHealth();
		}
		
		public void SetHealthAmount01(float ratio)
		{
			SetHp(_maxHp * ratio);
		}

		public void CheckIfNearMax()
		{
			// Snaps to full when within DiffWithMaxHealth, e.g. with max 100, Hp 96 becomes 100.
			if (_maxHp - _health <= DiffWithMaxHealth)
			{
				SetHp(_maxHp);
			}
		}
		
		public float GetHealthAmount01()
		{
			return _health / _maxHp;
		}

		public float GetMaxHealth()
		{
			return _maxHp;
		}

		public bool IsDead()
		{
			return _health <= 0f;
		}

		public void SetMaxHealth()
		{
			SetHp(_maxHp);
		}

		public float GetPercentageValue(float percentage)
		{
			// percentage is on a 0..100 scale: 25 of max 200 gives 50.
			return MaxHp * percentage * 0.01f;
		}
	}
}
