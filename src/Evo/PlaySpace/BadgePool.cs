/*
 * Keeps a pool of inactive PSSpecies badges instantiated from BadgePrefab. Awake fills it with 20.
 * GetSpeciesFromPool hands out the most recently added badge and creates one new instance when the
 * pool is empty. AddSpeciesToPool resets and deactivates a badge before storing it, so every badge
 * it hands out is still inactive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Evo.PlaySpace
{
    public class BadgePool : MonoBehaviour
    {
        public GameObject BadgePrefab;
        private const int _initialSpeciesPoolCount = 20;
        List<PSSpecies> SpeciesList = new List<PSSpecies>();

        void Awake()
        {
            AddNewSpeciesToPool(_initialSpeciesPoolCount);
        }

        public PSSpecies GetSpeciesFromPool()
        {
            if (SpeciesList.Count == 0)
            {
                AddNewSpeciesToPool(1);
            }
            // Taking from the end of the list avoids shifting the other entries, and the badge
            // returned most recently is reused first.
            PSSpecies returnSpecies = SpeciesList[SpeciesList.Count - 1];
            SpeciesList.RemoveAt(SpeciesList.Count - 1);
            return returnSpecies;
        }

        public void AddSpeciesToPool(PSSpecies species)
        {
            species.Reset();
            species.gameObject.SetActive(false);
            SpeciesList.Add(species);
        }

        private void AddNewSpeciesToPool(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                GameObject newSpeciesGO = Instantiate(BadgePrefab);
                newSpeciesGO.SetActive(false);
                SpeciesList.Add(newSpeciesGO.GetComponent<PSSpecies>());
            }
        }
    }
}
