/*
 * Links an objective id to a math operator; the resolved objective stays out of JSON.
 */
using Newtonsoft.Json;

namespace EventsSystem.Objectives
{
    [System.Serializable]
    public class ObjectiveExpression
    {
        [JsonIgnore] public Objective objective;
        public MathOperator mathOperator;
        public string objectiveId;
    }
}
