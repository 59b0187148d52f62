/*
 * Tests ResearchController without a running game. A Zenject container is filled with hand-built
 * ScriptableObject assets: a two-node technology tree, radio messages, and the services the
 * controller is built from. One test pays for and finishes the root research. The other saves a
 * half-done research through the save signal, writes it as JSON, loads it into a second controller
 * and checks the restored state.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Controllers.Radio;
using Core;
using Data.Resorces;
using Gameplay.Research;
using Radio;
using ScriptableObjectScripts.Radio;
using Serialization;
using UnityEngine;
using Xunit;
using Zenject;
using GameJson = Utilities.JsonSerializer;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ResearchControllerTests
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Creates an asset of T and sets each named field by reflection, public or not. A misspelt
        /// name makes GetField return null, so SetValue throws NullReferenceException.
        /// </summary>
        private static T Asset<T>(params (string Field, object Value)[] values) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            foreach ((string field, object value) in values)
            {
                typeof(T).GetField(field, Fields).SetValue(asset, value);
            }
            return asset;
        }

        /// <summary>
        /// A technology tree whose root, tech_radio_base (10 s, 40 materials), leads to tech_vaccine.
        /// </summary>
        private static ResearchController StartController(GameObject services, out SignalBus signals)
        {
            ResearchData vaccine = Asset<ResearchData>(("research", ResearchID.tech_vaccine), ("initialState", ResearchStates.locked));
            ResearchData radio = Asset<ResearchData>(
                ("research", ResearchID.tech_radio_base), ("initialState", ResearchStates.locked),
                ("totalResearchTime", 10f), ("neededScientificMaterials", 40),
                ("childrenResearches", new List<ResearchData> { vaccine }));
            ResearchTypeData comms = Asset<ResearchTypeData>(
                ("researchType", ResearchTypeID.tech_comms), ("researchGroup", ResearchGroup.technology),
                ("rootResearchData", radio), ("startUnlocked", true));

            var messages = new List<RadioMessage>();
            foreach (string id in new[] { "rvoice_resources_out", "rvoice_building_attacked", "rvoice_research_complete" })
            {
                messages.Add(Asset<RadioMessage>(("id", id)));
            }
            RadioMessages radioMessages = Asset<RadioMessages>(("listRadioMessages", messages));
            // OnEnable is invoked by reflection after the message list is set, so whatever it does
            // runs on the filled list.
            typeof(RadioMessages).GetMethod("OnEnable", Fields).Invoke(radioMessages, null);

            // The signal bus is installed and OnSaveSignal declared before the controller is
            // built, so firing that signal later reaches the controller.
            var container = new DiContainer();
            SignalBusInstaller.Install(container);
            container.DeclareSignal<OnSaveSignal>();
            container.BindInstance(Asset<ResearchDataContainer>(("researchDatas", new[] { radio, vaccine })));
            container.BindInstance(Asset<ResearchTypeDataContainer>(("researchTypes", new[] { comms })));
            container.BindInstance(Asset<ResourcesDataContainer>(("resources", new ResourceData[0])));
            container.BindInstance(radioMessages);
            container.BindInstance(new RadioController(radioMessages, null, null, null, null, services.AddComponent<CoroutineRunner>()));
            // WorkersRadio lives on the same services object, so destroying that object in finally
            // removes it together with the CoroutineRunner.
            container.BindInstance(container.InstantiateComponent<WorkersRadio>(services));
            signals = container.Resolve<SignalBus>();
            return container.Instantiate<ResearchController>();
        }

        [Fact]
        public void PaidTechnologyCompletesAndUnlocksItsChildren()
        {
            var services = new GameObject("services");
            try
            {
                ResearchController research = StartController(services, out _);
                var completed = new List<ResearchID>();
                research.OnResearchCompleted += done => completed.Add(done.GetID());

                // Trace: 100 materials are added and paying the root costs 40, leaving 60. Then 10
                // s of progress equals its totalResearchTime, so it completes in one call.
                research.AddScientificMaterials(100f);
                research.GetResearch(ResearchID.tech_radio_base).HandleResearchButtonClick();
                // While the root is only being researched, its child stays locked.
                Assert.Equal(ResearchStates.locked, research.GetResearch(ResearchID.tech_vaccine).ResearchState);
                research.AddTechnologyResearchProgress(10f);

                Assert.Equal(60f, research.GatheredScientificMaterials);
                Assert.Equal(new[] { ResearchID.tech_radio_base }, completed);
                Assert.True(research.IsResearchCompleted(ResearchID.tech_radio_base));
                Assert.Equal(ResearchStates.unlocked, research.GetResearch(ResearchID.tech_vaccine).ResearchState);
                Assert.Null(research.CurrentTechnology);
            }
            finally
            {
                Object.DestroyImmediate(services);
            }
        }

        [Fact]
        public void SavedResearchInProgressLoadsBackIntoANewGame()
        {
            var services = new GameObject("services");
            // GameJson adds DefaultExtension to this path when writing, which is why finally
            // deletes path plus that extension.
            string path = Path.Combine(Application.persistentDataPath, "research save");
            PropertyInfo saveData = typeof(SaveHandler).GetProperty(nameof(SaveHandler.SaveData));
            try
            {
                ResearchController played = StartController(services, out SignalBus signals);
                played.AddScientificMaterials(100f);
                played.GetResearch(ResearchID.tech_radio_base).HandleResearchButtonClick();
                played.AddTechnologyResearchProgress(4f);
                var save = new SaveData();
                // Firing the signal lets the first controller write its state into the new
                // SaveData. The JSON round trip then shows that state survives serialisation.
                signals.Fire(new OnSaveSignal(save));
                GameJson.SaveJson(path, save);

                // The static SaveData is set so the second controller's Load reads the saved file.
                // Finally resets it to null so later tests in the Engine collection start without
                // it.
                saveData.SetValue(null, GameJson.LoadJson<SaveData>(path));
                ResearchController loaded = StartController(services, out _);
                // -1 stays if OnResearchStarted never fires.
                float startedAt = -1f;
                loaded.OnResearchStarted += (group, id, progress) => startedAt = progress;
                loaded.Load();

                // 4 s of a 10 s research are restarted as 40% done.
                Assert.Equal(0.4f, startedAt, 3);

                // The 40 paid before saving is neither refunded nor charged again (100 − 40 = 60),
                // and WasPayed is restored.
                Assert.Equal(60f, loaded.GatheredScientificMaterials);
                Assert.Equal(ResearchID.tech_radio_base, loaded.CurrentTechnology.GetID());
                Assert.Equal(ResearchStates.being_researched, loaded.CurrentTechnology.ResearchState);
                Assert.Equal(4f, loaded.CurrentTechnology.CurrentResearchTime);
                Assert.True(loaded.CurrentTechnology.WasPayed);
                Assert.Equal(ResearchStates.locked, loaded.GetResearch(ResearchID.tech_vaccine).ResearchState);
            }
            finally
            {
                saveData.SetValue(null, null);
                Object.DestroyImmediate(services);
                File.Delete(path + GameJson.DefaultExtension);
            }
        }
    }
}
