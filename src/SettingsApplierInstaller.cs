/*
 * Makes the serialized AudioMixer injectable and creates one SettingsApplier eagerly when the
 * container starts.
 */
using Settings;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

public class SettingsApplierInstaller : MonoInstaller
{
    [SerializeField] AudioMixer audioMixer;

    public override void InstallBindings()
    {
        Container.BindInstance(audioMixer);
        Container.Bind<SettingsApplier>().AsSingle().NonLazy();
    }
}
