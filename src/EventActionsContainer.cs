/*
 * Keeps a list of event actions as type and target id pairs, and lets callers add or check entries
 * either from an ActionDraft or from an EventActionData. Drafts map their mission, transmission or
 * timer target id into the pair by action type, and both draft lookup and draft add handle only
 * those three types.
 */
using System;
using System.Collections.Generic;
using EventsSystem.Actions;

public class EventActionsContainer
{
    /// <summary>
    /// The list passed to the constructor is used directly, not copied, so entries added here show
    /// up in the caller's list too.
    /// </summary>
    public readonly List<EventActionData> actionDrafts;

    public EventActionsContainer(List<EventActionData> actionDrafts)
    {
        this.actionDrafts = actionDrafts;
    }

    /// <summary>
    /// Types other than the three listed return false. Each type matches only a stored action
    /// of the same type with an equal id.
    /// </summary>
    public bool ContainsActionInvoker(ActionDraft actionDraft)
    {
        var hasSame = false; 
        switch (actionDraft.actionType)
        {
            case ActionType.StartMission:
                hasSame = actionDrafts.Exists(ad => ad.ActionType == actionDraft.actionType && ad.ActionToRunId == actionDraft.missionId);
                break;
            case ActionType.StartTransmission:
                hasSame = actionDrafts.Exists(ad => ad.ActionType == actionDraft.actionType && ad.ActionToRunId == actionDraft.transmissionId);
                break;
            case ActionType.StartTimerForAction:
                hasSame = actionDrafts.Exists(ad => ad.ActionType == actionDraft.actionType && ad.ActionToRunId == actionDraft.actionToRunId);
                break;
        }

        return hasSame;
    }

    /// <summary>
    /// Matches on both type and id, so the same id under a different type counts as absent.
    /// </summary>
    public bool ContainsActionInvoker(EventActionData eventActionData)
    {
        return actionDrafts.Exists(ad => ad.ActionType == eventActionData.ActionType && ad.ActionToRunId == eventActionData.ActionToRunId);
    }

    /// <summary>
    /// Types other than the three listed add nothing; duplicates are not checked, so callers use
    /// ContainsActionInvoker first when entries must stay unique.
    /// </summary>
    public void AddEventAction(ActionDraft actionDraft)
    {
        var type = actionDraft.actionType;
        switch (type)
        {
            case ActionType.StartMission:
                actionDrafts.Add(new EventActionData(actionDraft.missionId, type));
                break;
            case ActionType.StartTransmission:
                actionDrafts.Add(new EventActionData(actionDraft.transmissionId, type));
                break;
            case ActionType.StartTimerForAction:
                actionDrafts.Add(new EventActionData(actionDraft.actionToRunId, type)); 
                break;
        }
    }

    public void AddEventAction(EventActionData eventActionData)
    {
        actionDrafts.Add(eventActionData); 
    }
    
    public struct EventActionData
    {
        public readonly string ActionToRunId;
        public readonly ActionType ActionType;

        public EventActionData(string actionToRunId, ActionType actionType)
        {
            // Ids are never null.
            ActionToRunId = actionToRunId ?? throw new ArgumentNullException(nameof(actionToRunId));
            ActionType = actionType;
        }
    }
    
}
