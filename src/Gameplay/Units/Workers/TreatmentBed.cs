/*
 * Models one treatment slot, usable only while a physician is attached and no patient lies in it.
 * An added patient is watched through its health event. Once that patient's health reaches
 * maximum, the bed releases it and raises OnPatientHealed.
 */
using System;
using Gameplay.Units.Characters;

namespace Gameplay.Units.Workers
{
    public class TreatmentBed
    {
        public bool IsAvailable => IsStaffed && _patient == null;

        public bool IsStaffed => _physician != null;

        public Character Patient => _patient;

        public Action OnPatientHealed;

        private Character _patient;

        private Character _physician;

        public TreatmentBed()
        {
            _patient = null;
            _physician = null;
        }

        /// <summary>
        /// Does not check for an existing patient; TreatmentSubWork only passes beds that
        /// GetAvailableBed reported as available.
        /// </summary>
        public void AddPatient(Character newPatient)
        {
            _patient = newPatient;
            _patient.Health.OnHealthUpdated += EvaluatePatient;
            _patient.IsBeingTreated = true;
        }

        public bool RemovePatient(Character removedPatient)
        {
            if (_patient == removedPatient)
            {
                _patient.Health.OnHealthUpdated -= EvaluatePatient;
                _patient.IsBeingTreated = false;
                _patient = null;
                return true;
            }

            return false;
        }

        public void AddPhysician(Character physician)
        {
            _physician = physician;
        }

        /// <summary>
        /// Losing the physician also discharges the current patient, so the bed ends fully empty
        /// and unavailable.
        /// </summary>
        public void RemovePhysician(Character removedPhysician)
        {
            if (_physician == removedPhysician)
            {
                if (_patient != null)
                {
                    _patient.Health.OnHealthUpdated -= EvaluatePatient;
                    _patient.IsBeingTreated = false;
                    _patient = null;
                }

                _physician = null;
            }
        }

        public void TreatPatient(float recoveredHealth)
        {
            // No healing happens while the patient's fight module reports an active attack status.
            if (_patient != null && !_patient.FightModule.AttackDynamicStatus)
            {
                _patient.Health.AddHp(recoveredHealth);
            }
        }

        private void EvaluatePatient()
        {
            if (_patient.Health.IsMaxWithNoTolerance)
            {
                // The patient is released before the event fires, so a handler that reassigns
                // patients already sees this bed as free.
                RemovePatient(_patient);

                OnPatientHealed?.Invoke();
            }
        }
    }
}
