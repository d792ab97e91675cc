/*
 * Serializable copy of one species' state, with its traits held as ints.
 */
using System;
using System.Collections.Generic;

namespace Core.API
{
    [Serializable]
    public class SpeciesSnapshot
    {
        public int BodySize;
        public int Population;
        public int Food;
        public int FaceUpCount;
        public bool UsedIntelligence;
        public List<int> Traits = new List<int>();
    }
}
