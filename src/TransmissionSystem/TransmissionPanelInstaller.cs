/*
 * Binds the transmission panel's services in Zenject: a dialogue manager built around the
 * serialized panel, an audio manager spawned from a prefab, the canvas and animator taken from
 * this object, a new TransmissionManager, the line skipper and reminder instances, and two
 * pre-filled pools for log entries. NonLazy bindings are created at install time, so the manager's
 * Inject subscriptions exist without any consumer asking for it.
 */
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Core.UI;
using TransmissionSystem.UI;
using UI.TransmissionLogLogic;
using UnityEngine;
using Zenject;

namespace TransmissionSystem
{
public class TransmissionPanelInstaller : MonoInstaller
{
    [SerializeField] private DialoguePanel _dialoguePanel;
    [SerializeField] private DialogueReminder _dialogueReminder;
    [SerializeField] private TransmissionLineSkipper _lineSkipper;
    [SerializeField] private Audio.AudioManager audioManager;
    [SerializeField] private VisualLogDialogueLine visualDialogueLinePrefab;
    [SerializeField] private VisualLogElement visualLogElementPrefab;

    private const int InitialLogDialogueLinesSize = 25;
    private const int InitialVisualLogElementSize = 5;
    
    public override void InstallBindings()
    {
        Container.Bind<DialogueManager>().AsSingle().WithArguments(_dialoguePanel).NonLazy();
        // A single audio manager instance serves both the interface and its concrete type.
        Container.Bind(typeof(IDialogueAudioHandler), typeof(Audio.AudioManager))
            .To<Audio.AudioManager>().FromComponentInNewPrefab(audioManager)
            .AsSingle().NonLazy();
        
        Container.Bind<TransmissionCanvas>().FromComponentOn(gameObject).AsSingle();
        Container.Bind<TransmissionCanvasAnimator>().FromComponentOn(gameObject).AsSingle();
        
        // Being a MonoBehaviour, it is added to a new GameObject of its own rather than
        // constructed.
        Container.Bind<TransmissionManager>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        
        Container.BindInterfacesAndSelfTo<TransmissionLineSkipper>().FromInstance(_lineSkipper).AsSingle().NonLazy();
        
        Container.Bind<DialogueReminder>().FromInstance(_dialogueReminder).AsSingle();
        
        BindLogDialogueLinePool();
        BindTransmissionLogElementPool();
    }

    private void BindLogDialogueLinePool()
    {
        // Pre-creates 25 line objects from the prefab under a group object named
        // VisualLogDialogueLines; the element pool below does the same with 5 under
        // VisualLogElements.
        Container.BindMemoryPool<VisualLogDialogueLine, VisualLogDialogueLine.Pool>()
            .WithInitialSize(InitialLogDialogueLinesSize)
            .FromComponentInNewPrefab(visualDialogueLinePrefab)
            .UnderTransformGroup("VisualLogDialogueLines");
    }
    
    private void BindTransmissionLogElementPool()
    {
        Container.BindMemoryPool<VisualLogElement, VisualLogElement.Pool>()
            .WithInitialSize(InitialVisualLogElementSize)
            .FromComponentInNewPrefab(visualLogElementPrefab)
            .UnderTransformGroup("VisualLogElements");
    }

    private void OnValidate()
    {
    }
}
}
