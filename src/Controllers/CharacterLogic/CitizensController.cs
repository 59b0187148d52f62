/*
 * Tracks citizen characters, spawns children and runs the daily birth and ageing cycle. AddCitizen
 * registers a character, subscribes to its destruction and starvation events and keeps static
 * total and child counts, which RemoveCitizen reverses. At each sunrise the time controller
 * triggers a birth calculation from configured influences such as morale, food stock, quarters and
 * the child-to-adult ratio, spawns that many newborns, then ages everyone and handles maturing.
 * Faces are chosen by biome race weights and least-used priority, tracked in a shared use-count
 * dictionary. Load respawns each saved citizen through the same spawn path used for children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Controllers.Time;
using Game;
using JetBrains.Annotations;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Player.Workers.AI;
using Gameplay.GameResources;
using Gameplay.Immigrants;
using Gameplay.Mood;
using MapEssentials;
using MapOperator.Runtime.Data;
using Plugins.CharacterNameGenerator;
using Serialization;
using ScritableObjectData.Face;
using UnityEngine;
using MapOperator.Runtime.Utils.Extensions;
using Zenject;
using ModestTree;
using ScriptableObjectScripts;

namespace Controllers.CharacterLogic
{
    [UsedImplicitly]
    public class CitizensController : SerializableType, IUpdatable
    {
        public List<Character> Citizens => _citizens;
        public event Action<Character> OnCitizenAdded;
        public event Action<bool> OnCitizenRemoved;
        public event Action OnCitizenStarving;
        public event Action<Character> OnCitizenMatured;
        public event Action OnCitizensAged;
        
        /// <summary>
        /// Static so other code can read the counts without the instance; they keep their values
        /// until Dispose zeroes them.
        /// </summary>
        public static int CitizensCount { get; private set; }
        public static int ChildrenCount { get; private set; }

        /// <summary>
        /// Content-state key that must be unlocked before any births happen at sunrise.
        /// </summary>
        private const string ContentStateId = "children_born";

        /// <summary>
        /// Maps a face id to how many times it was handed out; GetFacePriority favours ids missing
        /// here, then the least used.
        /// </summary>
        private Dictionary<string, int> _faceUsesCount = new Dictionary<string, int>();
        private List<Character> _citizens = new List<Character>();
        private BiomesController _biomesController;
        private CharactersConfig _charactersConfig;
        private Character.Factory _characterFactory;
        
        private TextureRandomizerController _textureRandomizerController;
        private ImmigrantsSettings _immigrantsSettings;
        private StockroomsController _stockroomsController;
        private FoodConsumingConfig _foodConsumingConfig;
        private BuildingsController _buildingsController;
        private Controllers.Time.TimeController _timeController;

        [Inject]
        public CitizensController(BiomesController biomesController, TimeController timeController,
            CharactersConfig charactersConfig, Character.Factory characterFactory, TextureRandomizerController textureRandomizerController,
            ImmigrantsSettings immigrantsSettings, StockroomsController stockroomsController, FoodConsumingConfig consumingConfig, BuildingsController buildingsController)
        {
            _biomesController = biomesController;
            _charactersConfig = charactersConfig;
            _characterFactory = characterFactory;
            _textureRandomizerController = textureRandomizerController;
            _timeController = timeController;
            // Dispose removes this subscription; without that the sunrise event would keep calling
            // into a disposed controller.
            _timeController.AtSunrise += UpdatePopulation;
            _immigrantsSettings = immigrantsSettings;
            _stockroomsController = stockroomsController;
            _foodConsumingConfig = consumingConfig;
            _buildingsController = buildingsController;
        }

        /// <summary>
        /// Zeroes the static counters, drops the listed event subscribers and detaches from
        /// sunrise.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ChildrenCount = 0;
            CitizensCount = 0;
            OnCitizenAdded = null;
            OnCitizenRemoved = null;
            OnCitizenStarving = null;
            OnCitizenMatured = null;
            
            _timeController.AtSunrise -= UpdatePopulation;
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            CitizensControllerSerialized citizensControllerSerialized = new CitizensControllerSerialized();
            citizensControllerSerialized.Serialize(this);
            saveSignal.SaveData.CitizensControllerSerialized = citizensControllerSerialized;
        }

        /// <summary>
        /// Returns early when the save has no citizens section; otherwise recreates each saved
        /// citizen from its stored CharacterInfo, in save order.
        /// </summary>
        public override void Load()
        {
            if (SaveHandler.SaveData.CitizensControllerSerialized == null)
            {
                return;
            }
            
            var citizensSerializedCount = SaveHandler.SaveData.CitizensControllerSerialized.CitizensInfo.Count;
            
            for (int i = 0; i < citizensSerializedCount; i++)
            {
                SpawnChild(SaveHandler.SaveData.CitizensControllerSerialized.CitizensInfo[i].CharacterInfo);
            }
        }

        /// <summary>
        /// The face pick also counts as a use of that face; gender comes from the face, and the
        /// name from the current biome's names file.
        /// </summary>
        public CharacterInfo GenerateCitizenInfo()
        {
            CharacterInfo characterInfo = new CharacterInfo();

            FaceData faceData = GetRandomAdultFace();
            characterInfo.FaceId = faceData.Id;
            characterInfo.Gender = GetGender(faceData);
            characterInfo.Name = GetName(characterInfo.Gender);

            return characterInfo;
        }

        /// <summary>
        /// Newborns keep the default age -1, so the next sunrise makes them 0; otherwise the int
        /// Random.Range excludes its maximum, so with adultAge 16 ages fall in 0..15 and they spawn
        /// as children.
        /// </summary>
        public void MakeBabies(int howManyBabies, bool newborns)
        {
            for (int i = 0; i < howManyBabies; i++)
            {
                CharacterInfo characterInfo = GenerateCitizenInfo();

                if (!newborns)
                {
                    characterInfo.Age = UnityEngine.Random.Range(0, _charactersConfig.adultAge);
                }
                
                SpawnChild(characterInfo);
            }
        }

        /// <summary>
        /// Counts one more use of the looked-up face, so faces restored this way rank lower in
        /// later random picks.
        /// </summary>
        public FaceData GetFace(string faceId)
        {
            var face = FacesData.Instance.GetFaceById(faceId);
            _faceUsesCount.SafeAddOrIncrease(face.Id, 1);
            
            return face;
        }
        
        /// <summary>
        /// Duplicates are ignored so handlers are not subscribed twice and counts stay correct;
        /// ChildrenCount rises only if the character is a child when added.
        /// </summary>
        public void AddCitizen(Character citizen)
        {
            if (_citizens.Contains(citizen))
                return;

            _citizens.Add(citizen);
            citizen.OnCharacterDestroyed += RemoveCitizen;
            citizen.FoodConsumer.OnStarving += CitizenStarving;

            CitizensCount++;

            if (citizen.IsChild)
            {
                ChildrenCount++;
            }

            OnCitizenAdded?.Invoke(citizen);
        }
        
        /// <summary>
        /// Remove returns false for characters not in the list, so a repeated call changes nothing.
        /// IsChild is read again for the event so listeners learn whether a child left.
        /// </summary>
        public void RemoveCitizen(Character citizen)
        {
            if (!_citizens.Remove(citizen))
                return;
            
            citizen.OnCharacterDestroyed -= RemoveCitizen;
            citizen.FoodConsumer.OnStarving -= CitizenStarving;

            if (citizen.IsChild)
            {
                ChildrenCount--;
            }

            CitizensCount--;
            
            OnCitizenRemoved?.Invoke(citizen.IsChild);
        }
        
        /// <summary>
        /// Only children are ticked here; walking backwards means a child removed from the list
        /// during its own update does not cause others to be skipped.
        /// </summary>
        public void CustomUpdate()
        {
            for (int i = _citizens.Count - 1; i >= 0; i--)
            {
                if (!_citizens[i].IsChild)
                {
                    continue;
                }

                _citizens[i].CustomUpdate();
            }
        }

        /// <summary>
        /// Each child tries to eat from the shared stockroom container. Those flagged to die are
        /// collected and killed after the loop so removals from _citizens do not disturb the
        /// iteration, and the HashSet stops one consumer being killed twice.
        /// </summary>
        public void FeedChildren(FoodConsumingData foodConsumingData)
        {
            HashSet<FoodConsumer> deathConsumers = new HashSet<FoodConsumer>();

            for (int i = _citizens.Count - 1; i >= 0; i--)
            {
                if (!_citizens[i].IsChild)
                {
                    continue;
                }

                ResourcesContainer resourcesInStocks = _stockroomsController.Container;
                _citizens[i].FoodConsumer.TryToConsume(resourcesInStocks, foodConsumingData);

                if (_citizens[i].FoodConsumer.ShouldDie)
                {
                    deathConsumers.Add(_citizens[i].FoodConsumer);
                }
            }

            // The removal after each kill shrinks the set, which guarantees the loop ends.
            while (!deathConsumers.IsEmpty())
            {
                var consumer = deathConsumers.FirstOrDefault();
                consumer?.KillFromStarving(foodConsumingData);
                deathConsumers.Remove(consumer);
            }
        }

        /// <summary>
        /// Returns adultAge minus the oldest child's age: adultAge 16 with an oldest child of 10
        /// gives 6. With no children oldestChild stays -1, so the result is adultAge + 1.
        /// </summary>
        public int GetDaysToChildMatures()
        {
            int oldestChild = -1;
            for (int i = 0; i < _citizens.Count; i++)
            {
                if (_citizens[i].IsChild && _citizens[i].CharacterInfo.Age > oldestChild)
                {
                    oldestChild = _citizens[i].CharacterInfo.Age;
                }
            }
            return _charactersConfig.adultAge - oldestChild;
        }

        /// <summary>
        /// Builds the character from the child draft, randomizes its texture and shrinks it by
        /// childModelScale, which AgeAllCitizens divides back out at maturity. It is registered,
        /// given a behaviour tree, then placed at the first entrance of its house and entered, so
        /// HouseData must already point to a house with at least one entrance.
        /// </summary>
        private void SpawnChild(CharacterInfo childInfo)
        {
            var child = _characterFactory.Create(_charactersConfig.ChildDraft, childInfo, true);
            _textureRandomizerController.RandomizeTextureForWorker(child);
            child.View.transform.localScale *= _charactersConfig.childModelScale;
            AddCitizen(child);

            child.BehaviourTree = new WorkerBehaviourTree(child);
            child.Movement.Teleport(child.HouseData.House.GetEntrances()[0], true);
            child.HouseData.House.Enter(child);
        }
        
        private void CitizenStarving()
        {
            OnCitizenStarving?.Invoke();
        }
        
        /// <summary>
        /// Shuffles adult faces, splits them by race and picks one race list with probability
        /// proportional to the biome fractions: with African 0.2, Asian 0.3 and European 0.5, a
        /// roll below 0.2 picks African, below 0.5 Asian, else Caucasian. A zero sum makes all
        /// adult faces candidates.
        /// </summary>
        private FaceData GetRandomAdultFace()
        {
            var adultFaces = FacesData.Instance.GetFaces(data =>
                data.Age == Age.Adult);
            
            adultFaces.Shuffle();
            var caucasianFaces = adultFaces.FindAll(x => x.Race == HumanRace.Caucasian);
            var africanFaces = adultFaces.FindAll(x => x.Race == HumanRace.AfroAmericans);
            var asianFaces = adultFaces.FindAll(x => x.Race == HumanRace.Asian);
            
            List<FaceData> faceDataList;
            var biomeInfo = _biomesController.CurrentBiome as SELROZOBiome;
                
            float sum = 0f;
            sum += biomeInfo.facesDistribution.africanFacesFraction;
            sum += biomeInfo.facesDistribution.asianFacesFraction;
            sum += biomeInfo.facesDistribution.europeanFacesFraction;

            if (sum == 0f)
            {
                faceDataList = adultFaces;
            }
            else
            {
                float randomValue = UnityEngine.Random.Range(0f, sum);
                if (randomValue < biomeInfo.facesDistribution.africanFacesFraction)
                {
                    faceDataList = africanFaces;
                }
                else if (randomValue < biomeInfo.facesDistribution.africanFacesFraction 
                    + biomeInfo.facesDistribution.asianFacesFraction)
                {
                    faceDataList = asianFaces;
                }
                else
                {
                    faceDataList = caucasianFaces;
                }
            }

            // Takes the first never-used face (priority 1); otherwise the least used one, since
            // priority is minus the use count. With uses 3, 1, 1 the priorities are -3, -1, -1 and
            // the first -1 face wins; because the list was shuffled, ties break randomly.
            FaceData result = null;

            int priority = int.MinValue;
            foreach (var faceData in faceDataList)
            {
                int facePriority = GetFacePriority(faceData);
                if (facePriority == 1)
                {
                    result = faceData;
                    break;
                }

                if (facePriority > priority)
                {
                    priority = facePriority;
                    result = faceData;
                }
            }

            // Records the pick so the next call favours other faces.
            _faceUsesCount.SafeAddOrIncrease(result.Id, 1);

            return result;
        }
        
        /// <summary>
        /// Unseen ids score 1 and seen ids minus their use count, so any unseen face outranks every
        /// used one.
        /// </summary>
        private int GetFacePriority(FaceData data)
        {
            if (_faceUsesCount.TryGetValue(data.Id, out int usesCount))
            {
                return -usesCount;
            }
            
            return 1;
        }
        
        private GenderType GetGender(FaceData faceData)
        {
            return faceData.Male ? GenderType.Male : GenderType.Female;
        }

        /// <summary>
        /// Both first name and surname come from the current biome's names file, joined by a space.
        /// </summary>
        private string GetName(GenderType gender)
        {
            string namesFile = (_biomesController.CurrentBiome as SELROZOBiome).namesFile;
            return NamesDatabase.GetRandomFirstName(gender, namesFile) + " " + NamesDatabase.GetRandomSurname(gender, namesFile);
        }

        /// <summary>
        /// Births run before ageing, so newborns made at this sunrise go from -1 to 0 in the same
        /// step.
        /// </summary>
        private void UpdatePopulation()
        {
            IncreasePopulation();
            AgeAllCitizens();
        }

        /// <summary>
        /// Adults are aged too. A citizen matures only on the step its age equals adultAge exactly,
        /// which undoes the child scale, lowers ChildrenCount and raises OnCitizenMatured;
        /// OnCitizensAged fires once after everyone has been aged.
        /// </summary>
        private void AgeAllCitizens()
        {
            for (int i = 0; i < _citizens.Count; i++)
            {
                _citizens[i].CharacterInfo.Age++;
                if (_citizens[i].CharacterInfo.Age == _charactersConfig.adultAge)
                {
                    _citizens[i].View.transform.localScale *= 1f / _charactersConfig.childModelScale;
                    ChildrenCount--;
                    OnCitizenMatured?.Invoke(_citizens[i]);
                    Debug.Log($"Citizen matured: {_citizens[i].Name}");
                }
            }
            OnCitizensAged?.Invoke();
        }

        private void IncreasePopulation()
        {
            // No births until the children content has been unlocked in the save.
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(ContentStateId))
            {
                return;
            }

            // Births need a citizen count within the configured minimum and maximum, both bounds
            // inclusive.
            if (_citizens.Count < _charactersConfig.bornConfig.MinCitizensInZoneToChildrenBorn ||
                _citizens.Count > _charactersConfig.bornConfig.MaxCitizensInZoneToChildrenBorn)
            {
                return;
            }

            //Influence: Permit for importing more people increases child born probability.
            float citizenshipFlexibility = _immigrantsSettings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(_citizens.Count);

            //Influence: Higher morale increases child born probability.
            float moraleInfluence = Mathf.InverseLerp(_charactersConfig.bornConfig.MoraleInfluenceFloorLevel, _charactersConfig.bornConfig.MoraleInfluenceCeilingLevel, MoodController.CurrentMood) *
                                    (_charactersConfig.bornConfig.MoraleInfluenceCeilingParam - _charactersConfig.bornConfig.MoraleInfluenceFloorParam) +
                                    _charactersConfig.bornConfig.MoraleInfluenceFloorParam;

            // Each influence maps its measure through InverseLerp to 0..1 between a floor and
            // ceiling level, clamped, then linearly onto the floor..ceiling param range.
            FoodConsumingData foodConsumingData = _foodConsumingConfig.GetFoodConsumingData();
            // Adults eat ConsumePerDay and children ChildConsumePerDay: 10 citizens with 4
            // children at 1 and 0.5 give 6 + 2 = 8 per day.
            float dailyFoodConsumption = foodConsumingData.ConsumePerDay * (CitizensCount - ChildrenCount) + foodConsumingData.ChildConsumePerDay * ChildrenCount;
            // Crates of cans plus food rations divided by daily use: 40 crates at 8 per day gives
            // 5 days.
            float daysWithoutStarvation = (_stockroomsController.GetResourceCratesCount(ResourceID.res_cans) + _stockroomsController.GetResourceCratesCount(ResourceID.res_food_rations)) / dailyFoodConsumption;
            //Influence: more food in stock increases child born probability.
            float foodStockInfluence = Mathf.InverseLerp(_charactersConfig.bornConfig.FoodStockInfluenceFloorLevel, _charactersConfig.bornConfig.FoodStockInfluenceCeilingLevel, daysWithoutStarvation) *
                                       (_charactersConfig.bornConfig.FoodStockInfluenceCeilingParam - _charactersConfig.bornConfig.FoodStockInfluenceFloorParam) +
                                       _charactersConfig.bornConfig.FoodStockInfluenceFloorParam;

            //Influence: more free beds compared to citizens increases child born probability.
            float quartersRatio = (float)_buildingsController.GetLivingQuartersCapacity() / _citizens.Count;
            // Capacity 12 for 10 citizens gives ratio 1.2; with levels 1..2 and params 0.5..1.5,
            // InverseLerp gives 0.2 and the influence is 0.2 * 1.0 + 0.5 = 0.7.
            float quartersRatioInfluence = Mathf.InverseLerp(_charactersConfig.bornConfig.QuartersRatioInfluenceFloorLevel, _charactersConfig.bornConfig.QuartersRatioInfluenceCeilingLevel, quartersRatio) *
                                           (_charactersConfig.bornConfig.QuartersRatioInfluenceCeilingParam - _charactersConfig.bornConfig.QuartersRatioInfluenceFloorParam) +
                                           _charactersConfig.bornConfig.QuartersRatioInfluenceFloorParam;

            //Influence: more children compared to adult citizens decreases child born probability.
            float childToAdultRatio = 1f;
            // With no adults the ratio stays 1 rather than dividing by zero.
            if (CitizensCount != ChildrenCount)
            {
                childToAdultRatio = (float) ChildrenCount / (CitizensCount - ChildrenCount);
            }
            
            // Inverted mapping: a ratio at or below the floor level yields FloorParam and at or
            // above the ceiling level yields CeilingParam.
            float childToAdultRatioInfluence = (1 - Mathf.InverseLerp(_charactersConfig.bornConfig.ChildToAdultRatioInfluenceFloorLevel, _charactersConfig.bornConfig.ChildToAdultRatioInfluenceCeilingLevel, childToAdultRatio)) *
                                               (_charactersConfig.bornConfig.ChildToAdultRatioInfluenceFloorParam - _charactersConfig.bornConfig.ChildToAdultRatioInfluenceCeilingParam) +
                                               _charactersConfig.bornConfig.ChildToAdultRatioInfluenceCeilingParam;
            
            // Expected births are adults times the base param times every influence: 6 adults,
            // param 0.1 and all influences 1 give 0.6.
            float childrenBorn = (CitizensCount-ChildrenCount) * _charactersConfig.bornConfig.CitizensParam * citizenshipFlexibility * moraleInfluence *
                                 foodStockInfluence * quartersRatioInfluence * childToAdultRatioInfluence;
            int actualChildrenBorn = Mathf.FloorToInt(childrenBorn);
            // For values of 1 or more, modulo by the whole count leaves the fractional part
            // because the quotient is 1: 2.3 % 2 = 0.3. Below 1 the value is used as is.
            float fractionalPart = childrenBorn;
            if (actualChildrenBorn >= 1)
            {
                fractionalPart %= actualChildrenBorn;
            }

            // Random.value lies in 0..1, so a fractional part of 0.3 adds one more child about 30%
            // of the time.
            if (UnityEngine.Random.value < fractionalPart)
            {
                actualChildrenBorn++;
            }


            // The log lists every factor of the calculation and has no effect on the outcome.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Adult citizens count: {CitizensCount - ChildrenCount}");
            sb.AppendLine($"Citizens param: {_charactersConfig.bornConfig.CitizensParam}");
            sb.AppendLine($"CitizenshipFlexibility: {citizenshipFlexibility}");
            sb.AppendLine($"Current mood: {MoodController.CurrentMood}, Morale param: {moraleInfluence}");
            sb.AppendLine($"Food for days: {daysWithoutStarvation}, Food param: {foodStockInfluence}");
            sb.AppendLine($"Quarters ratio: {quartersRatio}, Quarters ratio param: {quartersRatioInfluence}");
            sb.AppendLine($"Children to born ratio: {childrenBorn}");
            sb.AppendLine($"Children to adult ratio: {childToAdultRatioInfluence}");
            sb.AppendLine($"Children born: {actualChildrenBorn}");
            
            Debug.Log(sb.ToString());
            
            // Newborns are spawned with age -1 and reach 0 in the AgeAllCitizens call that
            // follows.
            MakeBabies(actualChildrenBorn, true);
        }
    }
}
