/*
 * Designer-authored asset describing a kind of group: its fraction, size limits, behaviour trees,
 * icons, character template, stances and starting relations to every fraction.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Icons;
using JetBrains.Annotations;
using ScriptableObjectScripts.Containers;
using Sirenix.OdinInspector;
using UnityEngine;
using MapOperator.Runtime.Utils.Metrics;
using Gameplay.MapLayers;

namespace Gameplay.Units
{
	[CreateAssetMenu(menuName = "SELROZO/GroupDraft", fileName = "GroupDraft")]
	public class GroupDraft : SerializedScriptableObject
	{
		[Min(1f)]
		public int MaxSize;
		public Fraction Fraction;
		public Meter patrolRange = new Meter(700);
		public ExternalBehavior NeutralBehavior;
		public ExternalBehavior HostileBehavior;
		public GroupIconType IconType;
		public SpecificViewLayerType SpecificViewLayerType;
		
		public string translationKey;
		public string descriptionTranslationKey;

		public GroupIcons Icons;

		public CharacterDraft CharacterDraft;
		
		public float timeLairHourRandomStart = 1f;
		public float timeLairHourRandomEnd = 1f;
		
		public int MaxVirtualFightTime = 20;
		public float MaxPathLengthToLair = 130;
		
		public TargetSelectionModifiers TargetSelectionModifiers;
		
		public Dictionary<Fraction, Affiliation> StartingAffiliation;

		[Min(1f)]
		public int MaxCharacterInVirtualFight;

		public bool FractionLeader;
		public bool hasStoragePanel;
		
		/// <summary>
		/// GroupBuilder.Build reads both arrays: all of stancesToUse are added, and those in
		/// activeOnStartStances are switched on.
		/// </summary>
		public GroupStanceId[] stancesToUse;
		public GroupStanceId[] activeOnStartStances;
		
		private void OnValidate()
		{
			// Unity runs this in the editor on validation. It fills in every Fraction value
			// missing from StartingAffiliation with Neutral and leaves existing entries alone, so
			// lookups by any fraction find a key; the dictionary must already exist.
			var fractions = (Fraction[])Enum.GetValues(typeof(Fraction));
			foreach (var fraction in fractions)
			{
				if (!StartingAffiliation.ContainsKey(fraction))
				{
					StartingAffiliation.Add(fraction, Affiliation.Neutral);
				}
			}
		}
	}
}
