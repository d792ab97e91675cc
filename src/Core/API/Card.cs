/*
 * Describes cards and attacks. A card carries a type and a food value and sorts by Index. Only the
 * indexed constructor creates dealing info that points back to the card.
 */
using System;
using System.Collections.Generic;

namespace Core.API
{
    /// <summary>
    /// Holds the data for one attack. The defensive traits list starts empty rather than null.
    /// </summary>
    public class AttackInfo
    {
        public ISpecies Species;
        public int AttackScore;
        public bool IsDefendedByBodySize;
        public bool CanDiscardForHorns;
        public List<string> ActiveDefensiveTraits = new List<string>();
    }

    public class Card : IComparable
    {
        public int Index;

        public string CardType;
        public int FoodValue;

        CardDealingInfo _dealingInfo;

        /// <summary>
        /// This constructor leaves Index at 0 and DealingInfo null.
        /// </summary>
        public Card(string cardType, int foodValue)
        {
            CardType = cardType;
            FoodValue = foodValue;
        }

        public Card(int index, string cardType, int foodValue)
        {
            Index = index;
            CardType = cardType;
            FoodValue = foodValue;
            _dealingInfo = new CardDealingInfo();
            _dealingInfo.Card = this;
        }

        public CardDealingInfo DealingInfo
        {
            get { return _dealingInfo; }
        }

        public int CompareTo(object obj)
        {
            if (obj is Card)
            {
                Card other = obj as Card;
                // Cards sort ascending by Index, so indices 3 and 7 give -4. A non-Card argument
                // compares as equal.
                return Index - other.Index;
            }

            return 0;
        }
    }
}
