/*
 * Serializable record of one portrait: its id, race, age, sprite and gender flag, with getters for
 * reading and setters used when entries are built from files. Age starts as Adult when nothing
 * sets it.
 */
using System;
using UnityEngine;

namespace ScritableObjectData.Face
{
    [Serializable]
    public class FaceData
    {
        [SerializeField] private string id;

        [SerializeField] private ScriptableObjectScripts.HumanRace race;

        [SerializeField] private Age age = Age.Adult;

        [SerializeField] private Sprite face;

        [SerializeField] private bool male; //true - man, false - female


        public string Id => id;
        
        public Sprite Face => face;

        public bool Male => male;

        public Age Age => age;
        public ScriptableObjectScripts.HumanRace Race => race;

        /// <summary>
        /// Plain setters that each overwrite one field with no checks; FacesLoader fills gender,
        /// race and age through them.
        /// </summary>
        public void SetId(string newId)
        {
            id = newId;
        }

        public void SetFace(Sprite sprite)
        {
            face = sprite;
        }
        
        public void SetGender(bool gender)
        {
            male = gender;
        }

        public void SetRace(ScriptableObjectScripts.HumanRace selectedRace)
        {
            race = selectedRace;
        }

        public void SetAge(Age selectedAge)
        {
            age = selectedAge;
        }
    }
}
