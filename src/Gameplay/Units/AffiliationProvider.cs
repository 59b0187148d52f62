/*
 * Holds a mapping from each Fraction to its Affiliation, seeded from a dictionary at construction
 * and changed through Set, which notifies listeners through OnAffiliationChange after every write.
 */
using System;
using System.Collections.Generic;

namespace Gameplay.Units
{
    public class AffiliationProvider
    {
        private readonly Dictionary<Fraction, Affiliation> _affiliations = new Dictionary<Fraction, Affiliation>();

        public event Action OnAffiliationChange;

        private AffiliationProvider()
        {
        }

        /// <summary>
        /// Copies the entries, so later edits to the passed dictionary do not reach this provider.
        /// </summary>
        public AffiliationProvider(Dictionary<Fraction, Affiliation> affiliations)
        {
            foreach (KeyValuePair<Fraction, Affiliation> pair in affiliations)
            {
                _affiliations.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a fraction that was never seeded or set.
        /// </summary>
        public Affiliation Get(Fraction fraction)
        {
            return _affiliations[fraction];
        }

        public void Set(Fraction fraction, Affiliation affiliation)
        {
            if (_affiliations.ContainsKey(fraction))
            {
                _affiliations[fraction] = affiliation;
            }
            else
            {
                _affiliations.Add(fraction, affiliation);
            }

            OnAffiliationChange?.Invoke();
        }
    }
}
