/*
 * Saves a running game through the console command, loads the newest save back through
 * SaveValidator, and checks the restarted game. It must hold the same squad members, headquarter,
 * worker count and a spawned horde of three. Between steps the scenario waits on a save folder
 * appearing, 60 frames, the game stopping and the game starting again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commands;
using Controllers;
using Controllers.Time;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Player.Workers;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadSaveTests
    {
        [Fact]
        public void SavedSquadAndHordeLoadBackIntoTheGame() => Play.Run(SaveAndLoad);

        private static DiContainer Container => Object.FindObjectOfType<SceneContext>().Container;

        private static IEnumerable<Func<bool>> SaveAndLoad()
        {
            yield return Play.Started;
            Group squad = Container.Resolve<SquadsController>().Squads.Single();
            // Member names, the HQ id and the worker count are captured before saving so they can
            // be compared after the reload.
            string[] members = squad.Characters.Select(c => c.CharacterInfo.Name).ToArray();
            string hq = BuildingsController.MainHeadquarter.Id;
            int workers = WorkersController.WorkersCount;
            // The horde is spawned 200 units along x from the squad, from the inf_human draft with
            // 3 members, giving the save exactly one enemy group.
            Vector3 away = squad.Position + new Vector3(200, 0, 0);
            Container.Resolve<GroupBuilder>().SpawnGroupAt(away, Container.Resolve<GroupsConfig>().GetDraftByName("inf_human"), 3);
            // The typed SaveGame line, then the saved game's load element.
            Container.Resolve<GameConsoleCommandHandler>().SaveGame();
            yield return () => SaveHandler.GetSaveFolders().Any();
            yield return Play.Frames(60);
            string save = SaveHandler.GetLastPlayedMapDirectory();
            Container.Resolve<SaveValidator>().Run(save, SaveHandler.LoadSaveInfoByDirPath(save));
            // Loading ends the current game first; waiting for IsGameStarted to turn false and
            // then for Play.Started again makes the asserts run against the reloaded game, not the
            // old one.
            yield return () => !ZenjectExtensions.Installers.GameInitializer.IsGameStarted;
            yield return Play.Started;

            // The game holds what was saved, no more: the saved HQ, squad and workers, and it runs on.
            Assert.Equal(members, Assert.Single(Container.Resolve<SquadsController>().Squads).Characters.Select(c => c.CharacterInfo.Name));
            Assert.Equal(hq, Assert.Single(Container.Resolve<BuildingsController>().GetAdaptedHeadquarters()).Id);
            Assert.Equal(hq, BuildingsController.MainHeadquarter.Id);
            Assert.Equal(workers, WorkersController.WorkersCount);
            Assert.False(TimeController.IsPaused);
            // Single also fails if the horde was doubled or lost on load.
            Group horde = Container.Resolve<GroupsController>().Groups.Single();
            Assert.Equal("inf_human", horde.Draft.name);
            Assert.Equal(3, horde.Characters.Count);
        }
    }
}
