/*
 * Asset holding an ordered list of TileValidation assets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MapTiler.TileValidation
{
    public class TileValidationsContainer : ScriptableObject
    {
        public List<TileValidation> validationsSequence;
    }
}
