/*
 * Chooses a transform to act as an event's speaker. None and any other unlisted value give null,
 * and FirstSquadOnMap gives the transform of the squad at index 0 in the squads controller.
 */
using Gameplay.Units;
using TransmissionSystem;
using UnityEngine;

namespace EventsSystem
{
	public class EventSpeakerTransformGetter
	{
		private SquadsController _squadsController;

		public EventSpeakerTransformGetter(SquadsController squadsController)
		{
			_squadsController = squadsController;
		}

		public Transform GetSpeakerTransform(SpeakerTransformGetterType speakerTransformGetterType)
		{
			switch (speakerTransformGetterType)
			{
				case SpeakerTransformGetterType.None:
					return null;
				case SpeakerTransformGetterType.FirstSquadOnMap:
					return _squadsController.GetSquadByIdx(0).transform;
			}

			return null;
		}
	}
}
