/*
 * Turns a building into an infirmary with a pool of treatment beds, BedPerPhysician beds per
 * allowed worker, each staffed by one of the building's workers. When staffing, the groups inside
 * the building, or a patient's recovery changes, ReassignPatients clears every bed and refills the
 * available ones with the lowest-health characters present. During daylight CustomUpdate heals
 * each occupied bed at the draft's hourly BedHealingSpeed. The bed list is resized when the base
 * work's worker limit changes, and DeleteWork drops the subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Controllers;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;
using Zenject;
using WorkBase = Gameplay.Units.Player.Workers.WorkSystem.WorkBase;

namespace Gameplay.Units.Workers
{
    public class TreatmentSubWork : SubWork
    {
        public event Action OnSituationChanged;
        public int MaxPhysicians => _maxPhysicians;
        public IReadOnlyList<TreatmentBed> Beds => _beds;
        /// <summary>
        /// Both this and AvailableBeds build a new list with FindAll on each read.
        /// </summary>
        public IReadOnlyList<TreatmentBed> OcuppiedBeds => _beds.FindAll(x => x.Patient != null);
        public IReadOnlyList<TreatmentBed> AvailableBeds => _beds.FindAll(x => x.IsAvailable);
        public int CurrentPhysicians => _baseWork.Workers.Count;
        public Sprite BuildingIcon => _building.Draft.PoiSprite;

        /// <summary>
        /// Counts beds, not physicians: the worker limit times BedPerPhysician.
        /// </summary>
        private int _maxPhysicians;

        private List<TreatmentBed> _beds = new List<TreatmentBed>();

        public TreatmentSubWork(Building building) : base(building)
        {
            var draft = _building.Draft;
            _maxPhysicians = _building.ProductionWork.MaxWorkers * draft.BedPerPhysician;

            for (var i = 0; i < _maxPhysicians; i++)
            {
                var treatmentBed = new TreatmentBed();

                // Workers already present get their beds now, in runs of BedPerPhysician; e.g.
                // with 2 beds per physician and 3 workers, beds 0 to 5 are staffed and bed i goes
                // to worker i / 2.
                if (i < _baseWork.Workers.Count * draft.BedPerPhysician)
                {
                    treatmentBed.AddPhysician(_baseWork.Workers[Mathf.FloorToInt(i / draft.BedPerPhysician)]);
                }

                treatmentBed.OnPatientHealed += ReassignPatients;

                _beds.Add(treatmentBed);
            }

            _baseWork.OnMaxWorkerChange += ChangeMaxDoctors;
            _baseWork.OnWorkerRemoved += RemovePhysician;
            _baseWork.OnWorkerAdded += AddPhysician;
            _building.OnGroupsInsideListChanged += ReassignPatients;
        }

        public override void CustomUpdate()
        {
            base.CustomUpdate();

            if (TimeController.Hour > TimeController.SunsetHour || TimeController.Hour < TimeController.SunriseHour) return;

            // t is real seconds per game hour, so delta / t is the fraction of an hour passed,
            // scaled by the hourly bed healing rate; beds without a patient ignore the call.
            var t = TimeController.DayLengthInSeconds / 24;

            for (var i = 0; i < _beds.Count; i++)
            {
                _beds[i].TreatPatient(TimeController.GameplayDeltaTime / t * _building.Draft.BedHealingSpeed);
            }
        }

        public override void DeleteWork()
        {
            base.DeleteWork();
            _baseWork.OnMaxWorkerChange -= ChangeMaxDoctors;
            _baseWork.OnWorkerAdded -= AddPhysician;
            _baseWork.OnWorkerRemoved -= RemovePhysician;
            _building.OnGroupsInsideListChanged -= ReassignPatients;
        }

        public bool IsTreated(Character soldier)
        {
            for (var i = 0; i < _beds.Count; i++)
            {
                if (_beds[i].Patient == soldier) return true;
            }

            return false;
        }

        /// <summary>
        /// The argument is a worker count and is turned into beds first; e.g. with BedPerPhysician
        /// 3, a new limit of 3 workers gives 9 beds, so three unstaffed beds are appended to 6,
        /// while a drop to 1 worker removes beds from the end down to 3.
        /// </summary>
        private void ChangeMaxDoctors(int newMaxDoctors, WorkBase baseWork)
        {
            newMaxDoctors *= _building.Draft.BedPerPhysician;
            if (newMaxDoctors == _maxPhysicians) return;

            if (newMaxDoctors > _maxPhysicians)
            {
                for (var i = 0; i < newMaxDoctors - _maxPhysicians; i++)
                {
                    var treatmentBed = new TreatmentBed();
                    treatmentBed.OnPatientHealed += ReassignPatients;

                    _beds.Add(treatmentBed);
                }
            }
            else
            {
                for (var i = _beds.Count - 1; i >= newMaxDoctors; i--)
                {
                    _beds[i].OnPatientHealed -= ReassignPatients;
                    _beds.RemoveAt(i);
                }
            }

            _maxPhysicians = newMaxDoctors;
        }

        /// <summary>
        /// Staffs the first unstaffed beds in list order with the new physician; once
        /// BedPerPhysician beds are taken, patients are redistributed and listeners notified. With
        /// fewer free beds, the physician takes what is left and nothing is reassigned or
        /// signalled.
        /// </summary>
        private void AddPhysician(Character physician)
        {
            var addedPhysicians = 0;

            for (var i = 0; i < _beds.Count; i++)
            {
                if (!_beds[i].IsStaffed)
                {
                    _beds[i].AddPhysician(physician);
                    addedPhysicians++;

                    if (addedPhysicians >= _building.Draft.BedPerPhysician)
                    {
                        ReassignPatients();
                        OnSituationChanged?.Invoke();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Unstaffs every bed held by this physician, which also discharges its patients, then
        /// refills the remaining available beds.
        /// </summary>
        private void RemovePhysician(Character physician)
        {
            for (var i = 0; i < _beds.Count; i++)
            {
                _beds[i].RemovePhysician(physician);
            }

            ReassignPatients();
            OnSituationChanged?.Invoke();
        }

        private void ReassignPatients()
        {
            EmptyBeds();
            var charactersList = new List<Character>();

            // Groups are collected in order until no bed is free or a group hostile to the player
            // is met; that group and every later one are skipped.
            foreach (Group group in _building.GroupsInside)
            {
                if (GetAvailableBedsCount() == 0) break;
                if (group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile) break;
                charactersList.AddRange(group.Characters);
            }

            // Ascending HP puts the most injured first; characters already at full health are
            // passed over below.
            charactersList.Sort((x, y) => x.Health.Hp.CompareTo(y.Health.Hp));

            for (var i = 0; i < charactersList.Count; i++)
            {
                if (!charactersList[i].Health.IsMaxWithNoTolerance)
                {
                    var newBed = GetAvailableBed();

                    if (newBed != null)
                    {
                        newBed.AddPatient(charactersList[i]);
                    }
                }

                if (GetAvailableBedsCount() == 0) break;
            }

            OnSituationChanged?.Invoke();
        }

        /// <summary>
        /// Releases every patient through RemovePatient, so its health subscription and treatment
        /// flag are cleared.
        /// </summary>
        private void EmptyBeds()
        {
            for (var i = 0; i < _beds.Count; i++)
            {
                if (_beds[i].Patient != null)
                {
                    _beds[i].RemovePatient(_beds[i].Patient);
                }
            }
        }

        public int GetAvailableBedsCount()
        {
            var availableBeds = 0;

            for (int j = 0; j < _beds.Count; j++)
            {
                if (_beds[j].IsAvailable) availableBeds++;
            }

            return availableBeds;
        }

        private TreatmentBed GetAvailableBed()
        {
            for (int i = 0; i < _beds.Count; i++)
            {
                if (_beds[i].IsAvailable)
                {
                    return _beds[i];
                }
            }

            return null;
        }
    }
}
