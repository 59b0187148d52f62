/*
 * Displays one objective as a task line: a localized title with live progress, a fade-in and a
 * finished mark. Init looks up the text under the objective id, replaces control placeholders,
 * then fills the {x} and {y} tokens with current and target values chosen by objective type, and
 * subscribes to the objective's description updates so those values refresh. Each refresh starts
 * again from the stored template, so the tokens are still there after the first fill.
 * MarkAsFinished plays the strikethrough animation and shows the check toggle.
 */
using DG.Tweening;
using EventsSystem.Objectives;
using GameInput;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObjectiveTaskPanel : MonoBehaviour
    {
        #region Exposed in inspector fields
        
        [SerializeField] float animationTime = 2f;
        [SerializeField] private TextMeshProUGUI taskTitle;
        [SerializeField] private Image toggleImage;
        [SerializeField] private Image toggleBaseImage;
        [SerializeField] private StrikethroughTextAnim textAnim;

        #endregion
        #region Fields
        
        public Objective Objective { get; private set; }
        /// <summary>
        /// Localized template with control descriptions already substituted; it is kept unmodified
        /// so every update can fill its tokens again.
        /// </summary>
        private string _originalDescription;

        #endregion
        
        #region MonoBehaviour callbacks

        private void Awake()
        {
            // The check toggle stays hidden until MarkAsFinished shows it.
            toggleImage.gameObject.SetActive(false);
        }

        #endregion
        
        #region Methods
        

        public void Init(Objective objective)
        {
            Objective = objective;
            
            string path =  $"{objective.Id}_text";
            // The key is the objective id followed by "_text".
            _originalDescription = LEManager.Get(path);
            
            _originalDescription = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_originalDescription);

            // Shows the raw template first; UpdateDescription overwrites it only when the
            // type-specific filler replaces values.
            SetTaskTitle(_originalDescription);
            
            UpdateDescription();
            
            Objective.OnUpdateDescription += UpdateDescription;
            
            AnimateAppearing();
        }

        private void OnDestroy()
        {
            Objective.OnUpdateDescription -= UpdateDescription;
        }

        /// <summary>
        /// Starts the title and the toggle base fully transparent, then fades both to full opacity
        /// over animationTime seconds with DOTween.
        /// </summary>
        private void AnimateAppearing()
        {
            taskTitle.alpha = 0f;
            toggleBaseImage.color = new Color(1f, 1f, 1f, 0f);

            taskTitle.DOFade(1f, animationTime);
            toggleBaseImage.DOFade(1f, animationTime);
        }

        /// <summary>
        /// Example: template "Build {x}/{y} houses" with x "2" and y "5" becomes "Build 2/5
        /// houses"; a template without the tokens is shown unchanged.
        /// </summary>
        private void ReplaceValues(string x, string y)
        {
            string tempDesc = _originalDescription;
     
            ReplaceValueX(ref tempDesc, x);
            ReplaceValueY(ref tempDesc, y);

            SetTaskTitle(tempDesc);
        }

        private void UpdateDescription()
        {
            // Calls exactly one of the four fillers, picked by the objective type.
            Objective.InvokeActionDependOnType
                (
                    Objective.ObjectiveType,
                    FillConstructValues,
                    FillDefeatInfectedValues,
                    FillResourceValues,
                    FillAdaptValues
                );
        }
        
        private void FillAdaptValues()
        {
            var data = Objective.buildingObjectiveData;
            // Progress is written only when there are people to accommodate; otherwise the title
            // keeps its unfilled text.
            if (data.PeopleToAccommodate > 0)
            {
                ReplaceValues(
                    $"{data.peopleToAccommodateState}", 
                    $"{data.PeopleToAccommodate}");
            }
        }
        
        private void FillConstructValues()
        {
            var data = Objective.buildingObjectiveData;
            // With a target of one building the title stays as the unfilled template, so counts
            // appear only for two or more buildings.
            if (data.BuildingCountToFinish > 1)
            {
                ReplaceValues(
                    $"{data.buildingCountToFinishState}", 
                    $"{data.BuildingCountToFinish}");
            }
        }

        private void FillDefeatInfectedValues()
        {
            var hordeData = Objective.hordeObjectiveData;
            ReplaceValues(
                $"{hordeData.killedHordesCount}", 
                $"{hordeData.HordeToKill}");
        }

        private void FillResourceValues()
        {
            var resourceData = Objective.resourceObjectiveData;
            ReplaceValues(
                $"{resourceData.requiredResource.state}", 
                $"{resourceData.requiredResource.value}");
        }

        private void SetTaskTitle(string desc)
        {
            taskTitle.text = desc;
        }

        private void ReplaceValueX(ref string stringToTransform, string value)
        {
            ReplaceObjectiveTaskTitle(ref stringToTransform,"{x}",value);
        }
        
        private void ReplaceValueY(ref string stringToTransform, string value)
        {
            ReplaceObjectiveTaskTitle(ref stringToTransform,"{y}",value);
        }

        private void ReplaceObjectiveTaskTitle(ref string stringToTransform, string valueToReplace, string valueToFill)
        {
            stringToTransform = stringToTransform.Replace(valueToReplace, valueToFill);
        }

        public void MarkAsFinished()
        {
            textAnim.StartTextAnimation();
            toggleImage.gameObject.SetActive(true);
        }
        #endregion
    }
}
