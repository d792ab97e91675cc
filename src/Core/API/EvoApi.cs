using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.EvoCs;
using Evo;

namespace Core.API
{
    /// <summary>
    /// The rules of one game. Each round deals cards, then every player puts a food card face down
    /// (FOOD_CARD, all at once), plays traits in turn (TRAIT_PLAY), and feeds one species a turn
    /// until nobody can or wants to (FEEDING). The round in which the deck runs out is the last;
    /// GAME_END follows it. Actions return false when the rules refuse them.
    /// </summary>
    public class EvoApi
    {
        public const int MAX_TRAITS = 3;
        public const int MAX_SIZE = 6;
        private const int COPIES_PER_TRAIT = 7;
        private const int BASE_HAND = 3;
        private const int INTELLIGENCE_FOOD = 2;
        private const int HARD_SHELL_DEFENSE = 4;

        private readonly List<IPlayer> _players = new List<IPlayer>();
        private readonly List<Card> _deck = new List<Card>();
        private readonly List<Card> _discards = new List<Card>();
        private readonly Dictionary<IPlayer, Card> _foodCards = new Dictionary<IPlayer, Card>();
        private readonly HashSet<IPlayer> _passed = new HashSet<IPlayer>();
        private readonly WateringHole _wateringHole = new WateringHole();
        private readonly Random _random;
        private readonly GameFormat _format;
        private readonly int _sequenceIndex;
        private readonly int _localPlayerIndex;
        private int _firstPlayer;
        private int _turn;
        private bool _isLastRound;

        /// <summary>
        /// Raised after ActivePhase changes (a new round raises it with FOOD_CARD).
        /// </summary>
        public event Action PhaseChanged;
        /// <summary>
        /// Raised when the turn passes, a player plays a food card, or a turn goes on after
        /// intelligence food.
        /// </summary>
        public event Action TurnChanged;
        /// <summary>
        /// Raised for each action the rules accept, before it changes the table, with the move that
        /// repeats it on another client (ApplyMove).
        /// </summary>
        public event Action<GameMove> Moved;

        public EvoApi(GameFormat format, int sequenceIndex, int localPlayerIndex, int seed)
        {
            _format = format;
            _sequenceIndex = sequenceIndex;
            _localPlayerIndex = localPlayerIndex;
            _random = new Random(seed);
        }

        public Phase ActivePhase { get; private set; }
        public int CurrentRound { get; private set; }
        public List<IPlayer> Players => _players;
        public int CardsInDeck => _deck.Count;
        public int WateringHoleFood => _wateringHole.GetFood();

        /// <summary>
        /// Whose turn it is in trait play and feeding; null in the food-card phase (everyone plays)
        /// and at the game's end.
        /// </summary>
        public IPlayer CurrentPlayer
        {
            get { return (ActivePhase == Phase.TRAIT_PLAY || ActivePhase == Phase.FEEDING) ? _players[_turn] : null; }
        }

        public void AddPlayer(IPlayer player)
        {
            _players.Add(player);
        }

        public void StartGame()
        {
            _deck.AddRange(NewCards());
            Shuffle(_deck);
            StartRound();
        }

        /// <summary>
        /// The rules state for the save.
        /// </summary>
        public GameSnapshot GetSnapshot()
        {
            GameSnapshot save = new GameSnapshot { Round = CurrentRound, Phase = ActivePhase, Turn = _turn, FirstPlayer = _firstPlayer, IsLastRound = _isLastRound,
                WateringHole = _wateringHole.GetFood(), Deck = Indices(_deck), Discards = Indices(_discards) };
            foreach (IPlayer player in _players)
            {
                AIPlayer ai = player as AIPlayer;
                Card food;
                PlayerSnapshot saved = new PlayerSnapshot { MeatFood = player.MeatFood, PlantFood = player.PlantFood, HasPassed = _passed.Contains(player),
                    PlayedFoodCard = _foodCards.TryGetValue(player, out food), Hand = Indices(player.Hand) };
                if (ai != null)
                {
                    saved.Difficulty = ai.Difficulty;
                    saved.Personality = ai.Personality;
                }
                if (food != null)
                {
                    saved.FoodCard = food.Index;
                }
                foreach (Species species in player.Species)
                {
                    saved.Species.Add(new SpeciesSnapshot { BodySize = species.BodySize, Population = species.Population, Food = species.GetFood(),
                        FaceUpCount = species.FaceUpCount, UsedIntelligence = species.UsedIntelligence, Traits = Indices(species.Traits) });
                }
                save.Players.Add(saved);
            }
            return save;
        }

        /// <summary>
        /// In place of StartGame: puts a saved game on the table, its players added in their saved
        /// order. Raises no events.
        /// </summary>
        public void Restore(GameSnapshot save)
        {
            List<Card> cards = NewCards();
            Func<List<int>, IEnumerable<Card>> toCards = indices => indices.Select(index => cards[index]);
            CurrentRound = save.Round;
            ActivePhase = save.Phase;
            _turn = save.Turn;
            _firstPlayer = save.FirstPlayer;
            _isLastRound = save.IsLastRound;
            _wateringHole.AddFood(save.WateringHole);
            _deck.AddRange(toCards(save.Deck));
            _discards.AddRange(toCards(save.Discards));
            for (int i = 0; i < _players.Count; i++)
            {
                Player player = (Player)_players[i];
                PlayerSnapshot saved = save.Players[i];
                player.MeatFood = saved.MeatFood;
                player.PlantFood = saved.PlantFood;
                player.Hand.AddRange(toCards(saved.Hand));
                if (saved.HasPassed)
                {
                    _passed.Add(player);
                }
                if (saved.PlayedFoodCard)
                {
                    _foodCards[player] = saved.FoodCard >= 0 ? cards[saved.FoodCard] : null;
                }
                foreach (SpeciesSnapshot savedSpecies in saved.Species)
                {
                    Species species = new Species(player) { BodySize = savedSpecies.BodySize, Population = savedSpecies.Population,
                        FaceUpCount = savedSpecies.FaceUpCount, UsedIntelligence = savedSpecies.UsedIntelligence };
                    species.Eat(savedSpecies.Food);
                    species.Traits.AddRange(toCards(savedSpecies.Traits));
                    player.Species.Add(species);
                }
            }
        }

        public IPlayer GetLocalPlayer()
        {
            return _players[_localPlayerIndex];
        }

        public GameFormat GetCurrentGameFormat()
        {
            return _format;
        }

        public int GetSequenceIndex()
        {
            return _sequenceIndex;
        }

        /// <summary>
        /// True until StartGame has dealt the first round or Restore has put a saved game down.
        /// </summary>
        public bool IsSaveStateNull()
        {
            return CurrentRound == 0;
        }

        public bool IsRoundLast()
        {
            return _isLastRound;
        }

        /// <summary>
        /// Whether every player but the local one has put down a food card this round.
        /// </summary>
        public bool HaveProxyPlayersPlayedFoodCard()
        {
            return _players.All(player => player == GetLocalPlayer() || _foodCards.ContainsKey(player));
        }

        public bool CanTakeTurn(IPlayer player)
        {
            switch (ActivePhase)
            {
                case Phase.FOOD_CARD:
                    return !_foodCards.ContainsKey(player);
                case Phase.TRAIT_PLAY:
                case Phase.FEEDING:
                    return CurrentPlayer == player;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Players by score, the winner first; ties go to more traits, then more population.
        /// </summary>
        public void GetGameEndLeaderboard(List<IPlayer> leaderboard)
        {
            leaderboard.Clear();
            leaderboard.AddRange(_players.OrderByDescending(p => p.GetScore()).ThenByDescending(p => p.GetTraitCount()).ThenByDescending(p => p.GetPopulationCount()));
        }

        public bool PlayFoodCard(IPlayer player, Card card)
        {
            if (ActivePhase != Phase.FOOD_CARD || !CanTakeTurn(player) || !player.Hand.Remove(card))
            {
                return false;
            }
            Move(nameof(PlayFoodCard), player, card);
            _foodCards[player] = card;
            TurnChanged?.Invoke();
            StartTraitPlayWhenFoodCardsPlayed();
            return true;
        }

        /// <summary>
        /// Puts a card from the hand face down on one of the player's species: at most three
        /// traits, no trait twice.
        /// </summary>
        public bool PlayTrait(IPlayer player, Card card, ISpecies species)
        {
            if (!CanPlayCard(player, card, species) || species.Traits.Count >= MAX_TRAITS || species.HasTrait(card.CardType))
            {
                return false;
            }
            Move(nameof(PlayTrait), player, card, species);
            player.Hand.Remove(card);
            species.Traits.Add(card);
            return true;
        }

        /// <summary>
        /// Discards a card for a new species of body size 1 and population 1.
        /// </summary>
        public bool AddSpecies(IPlayer player, Card discard)
        {
            if (!CanPlayCard(player, discard, null))
            {
                return false;
            }
            Move(nameof(AddSpecies), player, discard);
            Discard(player, discard);
            player.Species.Add(new Species(player));
            return true;
        }

        public bool IncreaseBodySize(IPlayer player, Card discard, ISpecies species)
        {
            if (!CanPlayCard(player, discard, species) || species.BodySize >= MAX_SIZE)
            {
                return false;
            }
            Move(nameof(IncreaseBodySize), player, discard, species);
            Discard(player, discard);
            ((Species)species).BodySize++;
            return true;
        }

        public bool IncreasePopulation(IPlayer player, Card discard, ISpecies species)
        {
            if (!CanPlayCard(player, discard, species) || species.Population >= MAX_SIZE)
            {
                return false;
            }
            Move(nameof(IncreasePopulation), player, discard, species);
            Discard(player, discard);
            ((Species)species).Population++;
            return true;
        }

        /// <summary>
        /// Passes the trait-play turn; when every player has passed, the food cards are revealed and
        /// feeding begins.
        /// </summary>
        public bool EndTraitsPlayTurn(IPlayer player)
        {
            if (ActivePhase != Phase.TRAIT_PLAY || !CanTakeTurn(player))
            {
                return false;
            }
            Move(nameof(EndTraitsPlayTurn), player);
            _passed.Add(player);
            if (_passed.Count == _players.Count)
            {
                StartFeeding();
            }
            else
            {
                do
                {
                    _turn = (_turn + 1) % _players.Count;
                }
                while (_passed.Contains(_players[_turn]));
                TurnChanged?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// A hungry non-carnivore takes one plant food from the watering hole (two with Foraging).
        /// </summary>
        public bool Feed(IPlayer player, ISpecies species)
        {
            if (!IsFeedingTurn(player, species) || !CanEatFromWateringHole(species))
            {
                return false;
            }
            Move(nameof(Feed), player, null, species);
            int amount = Math.Min(species.HasFaceUpTrait(CardType.Foraging) ? 2 : 1, _wateringHole.GetFood());
            int eaten = ((Species)species).Eat(amount);
            _wateringHole.RemoveFood(eaten);
            ((Player)player).PlantFood += eaten;
            NextFeedingTurn();
            return true;
        }

        /// <summary>
        /// A hungry intelligent non-carnivore discards a card to take two plant food from the bank.
        /// It is a free action once a round: the turn goes on unless nothing else can feed.
        /// </summary>
        public bool IntelligenceFeed(IPlayer player, ISpecies species, Card discard)
        {
            if (!IsFeedingTurn(player, species) || !CanUseIntelligenceFood(species) || !player.Hand.Contains(discard))
            {
                return false;
            }
            Move(nameof(IntelligenceFeed), player, discard, species);
            Discard(player, discard);
            Species feeder = (Species)species;
            feeder.UsedIntelligence = true;
            ((Player)player).PlantFood += feeder.Eat(INTELLIGENCE_FOOD);
            if (!CanFeed(player))
            {
                _passed.Add(player);
                NextFeedingTurn();
            }
            else
            {
                TurnChanged?.Invoke();
            }
            return true;
        }

        /// <summary>
        /// Describes an attack: attack is body size (plus population with Pack Hunting), defense body
        /// size (plus 4 with Hard Shell); Climbing stops a carnivore without Climbing and Burrowing
        /// stops any attack on a fed species. An intelligence discard ignores these traits and Horns.
        /// </summary>
        public AttackInfo GetAttackInfo(ISpecies carnivore, ISpecies target)
        {
            AttackInfo info = new AttackInfo();
            info.Species = target;
            info.AttackScore = carnivore.BodySize + (carnivore.HasFaceUpTrait(CardType.PackHunting) ? carnivore.Population : 0);
            info.IsDefendedByBodySize = info.AttackScore <= target.BodySize;
            if (target.HasFaceUpTrait(CardType.HardShell) && info.AttackScore <= target.BodySize + HARD_SHELL_DEFENSE)
            {
                info.ActiveDefensiveTraits.Add(CardType.HardShell);
            }
            if (target.HasFaceUpTrait(CardType.Climbing) && !carnivore.HasFaceUpTrait(CardType.Climbing))
            {
                info.ActiveDefensiveTraits.Add(CardType.Climbing);
            }
            if (target.HasFaceUpTrait(CardType.Burrowing) && target.IsFull())
            {
                info.ActiveDefensiveTraits.Add(CardType.Burrowing);
            }
            info.CanDiscardForHorns = target.HasFaceUpTrait(CardType.Horns) && carnivore.HasFaceUpTrait(CardType.Intelligence);
            return info;
        }

        public bool CanAttack(ISpecies carnivore, ISpecies target, bool useIntelligence)
        {
            if (ActivePhase != Phase.FEEDING || carnivore == target || !carnivore.HasFaceUpTrait(CardType.Carnivore) || carnivore.IsFull() || target.Population <= 0)
            {
                return false;
            }
            AttackInfo info = GetAttackInfo(carnivore, target);
            if (info.IsDefendedByBodySize)
            {
                return false;
            }
            return info.ActiveDefensiveTraits.Count == 0 || (useIntelligence && carnivore.HasFaceUpTrait(CardType.Intelligence) && carnivore.Owner.Hand.Count > 0);
        }

        /// <summary>
        /// The carnivore kills one of the target's population and eats meat up to the target's body
        /// size. Horns cost the carnivore one population unless intelligence was used. A species left
        /// with no population goes extinct at once.
        /// </summary>
        public bool Attack(IPlayer player, ISpecies carnivore, ISpecies target, Card intelligenceDiscard = null)
        {
            bool useIntelligence = intelligenceDiscard != null;
            if (!IsFeedingTurn(player, carnivore) || !CanAttack(carnivore, target, useIntelligence) || (useIntelligence && !player.Hand.Contains(intelligenceDiscard)))
            {
                return false;
            }
            Move(nameof(Attack), player, intelligenceDiscard, carnivore, target);
            if (useIntelligence)
            {
                Discard(player, intelligenceDiscard);
            }
            Species prey = (Species)target;
            Species hunter = (Species)carnivore;
            prey.LosePopulation();
            if (prey.HasFaceUpTrait(CardType.Horns) && !useIntelligence)
            {
                hunter.LosePopulation();
            }
            ((Player)player).MeatFood += hunter.Eat(prey.BodySize);
            RemoveIfExtinct(prey);
            RemoveIfExtinct(hunter);
            NextFeedingTurn();
            return true;
        }

        /// <summary>
        /// Stops the player feeding for the rest of the round.
        /// </summary>
        public bool SkipFeedingTurn(IPlayer player)
        {
            if (ActivePhase != Phase.FEEDING || !CanTakeTurn(player))
            {
                return false;
            }
            Move(nameof(SkipFeedingTurn), player);
            _passed.Add(player);
            NextFeedingTurn();
            return true;
        }

        public bool CanEatFromWateringHole(ISpecies species)
        {
            return ActivePhase == Phase.FEEDING && !species.HasFaceUpTrait(CardType.Carnivore) && !species.IsFull() && _wateringHole.GetFood() > 0;
        }

        public bool CanUseIntelligenceFood(ISpecies species)
        {
            return ActivePhase == Phase.FEEDING && !species.HasFaceUpTrait(CardType.Carnivore) && species.HasFaceUpTrait(CardType.Intelligence)
                && !species.IsFull() && !((Species)species).UsedIntelligence && species.Owner.Hand.Count > 0;
        }

        public bool CanFeedWithoutIntelligence(ISpecies species)
        {
            return CanEatFromWateringHole(species) || GetTargets(species, false).Count > 0;
        }

        /// <summary>
        /// The species this carnivore may attack now, over all players, its own included.
        /// </summary>
        public List<ISpecies> GetTargets(ISpecies carnivore, bool useIntelligence)
        {
            List<ISpecies> targets = new List<ISpecies>();
            foreach (IPlayer player in _players)
            {
                targets.AddRange(player.Species.Where(target => CanAttack(carnivore, target, useIntelligence)));
            }
            return targets;
        }

        public bool CanFeed(IPlayer player)
        {
            return player.Species.Any(species => CanEatFromWateringHole(species) || CanUseIntelligenceFood(species) || GetTargets(species, true).Count > 0);
        }

        /// <summary>
        /// Repeats a move made on another client. False while this table has not reached the round,
        /// phase and turn it was made in, or when the rules refuse it.
        /// </summary>
        public bool ApplyMove(GameMove move)
        {
            IPlayer player = _players[move.Seat];
            if (move.Round != CurrentRound || move.Phase != ActivePhase || !CanTakeTurn(player))
            {
                return false;
            }
            Card card = player.Hand.FirstOrDefault(c => c.Index == move.Card);
            ISpecies species = SpeciesAt(move.Seat, move.Species);
            switch (move.Action)
            {
                case nameof(PlayFoodCard):
                    return PlayFoodCard(player, card);
                case nameof(PlayTrait):
                    return PlayTrait(player, card, species);
                case nameof(AddSpecies):
                    return AddSpecies(player, card);
                case nameof(IncreaseBodySize):
                    return IncreaseBodySize(player, card, species);
                case nameof(IncreasePopulation):
                    return IncreasePopulation(player, card, species);
                case nameof(EndTraitsPlayTurn):
                    return EndTraitsPlayTurn(player);
                case nameof(Feed):
                    return Feed(player, species);
                case nameof(IntelligenceFeed):
                    return IntelligenceFeed(player, species, card);
                case nameof(Attack):
                    return Attack(player, species, SpeciesAt(move.TargetSeat, move.TargetSpecies), card);
                case nameof(SkipFeedingTurn):
                    return SkipFeedingTurn(player);
                default:
                    return false;
            }
        }

        private void Move(string action, IPlayer player, Card card = null, ISpecies species = null, ISpecies target = null)
        {
            Moved?.Invoke(new GameMove { Round = CurrentRound, Phase = ActivePhase, Seat = _players.IndexOf(player), Action = action, Card = card != null ? card.Index : -1,
                Species = species != null ? player.Species.IndexOf(species) : -1, TargetSeat = target != null ? _players.IndexOf(target.Owner) : -1,
                TargetSpecies = target != null ? target.Owner.Species.IndexOf(target) : -1 });
        }

        private ISpecies SpeciesAt(int seat, int index)
        {
            return seat >= 0 && index >= 0 && index < _players[seat].Species.Count ? _players[seat].Species[index] : null;
        }

        private bool CanPlayCard(IPlayer player, Card card, ISpecies species)
        {
            return ActivePhase == Phase.TRAIT_PLAY && CanTakeTurn(player) && player.Hand.Contains(card) && (species == null || species.Owner == player);
        }

        private bool IsFeedingTurn(IPlayer player, ISpecies species)
        {
            return ActivePhase == Phase.FEEDING && CanTakeTurn(player) && species.Owner == player;
        }

        private void Discard(IPlayer player, Card card)
        {
            player.Hand.Remove(card);
            _discards.Add(card);
        }

        private void RemoveIfExtinct(Species species)
        {
            if (species.Population <= 0)
            {
                species.Owner.Species.Remove(species);
                _discards.AddRange(species.Traits);
            }
        }

        /// <summary>
        /// A player without species gets one, then everyone draws three cards plus one per species.
        /// When the deck cannot deal that, the discards are shuffled back in and this round is the
        /// last.
        /// </summary>
        private void StartRound()
        {
            CurrentRound++;
            int needed = 0;
            foreach (IPlayer player in _players)
            {
                if (player.Species.Count == 0)
                {
                    player.Species.Add(new Species(player));
                }
                needed += BASE_HAND + player.Species.Count;
            }
            if (_deck.Count < needed)
            {
                _deck.AddRange(_discards);
                _discards.Clear();
                Shuffle(_deck);
                _isLastRound = true;
            }
            _foodCards.Clear();
            foreach (IPlayer player in _players)
            {
                for (int i = BASE_HAND + player.Species.Count; i > 0 && _deck.Count > 0; i--)
                {
                    player.Hand.Add(_deck[_deck.Count - 1]);
                    _deck.RemoveAt(_deck.Count - 1);
                }
                // A player with nothing in hand has nothing to put down.
                if (player.Hand.Count == 0)
                {
                    _foodCards[player] = null;
                }
            }
            SetPhase(Phase.FOOD_CARD);
            StartTraitPlayWhenFoodCardsPlayed();
        }

        private void StartTraitPlayWhenFoodCardsPlayed()
        {
            if (ActivePhase == Phase.FOOD_CARD && _foodCards.Count == _players.Count)
            {
                _passed.Clear();
                _turn = _firstPlayer;
                SetPhase(Phase.TRAIT_PLAY);
                TurnChanged?.Invoke();
            }
        }

        /// <summary>
        /// Reveals the food cards into the watering hole (Long Neck takes one from the bank first,
        /// Fertile grows when there is food), turns the traits face up and starts with the first
        /// player.
        /// </summary>
        private void StartFeeding()
        {
            int food = 0;
            // In seat order, so that every client of a match discards them alike.
            foreach (Card card in _players.Select(player => _foodCards[player]))
            {
                if (card != null)
                {
                    food += card.FoodValue;
                    _discards.Add(card);
                }
            }
            foreach (IPlayer player in _players)
            {
                foreach (Species species in player.Species)
                {
                    species.FaceUpCount = species.Traits.Count;
                    species.UsedIntelligence = false;
                    if (species.HasFaceUpTrait(CardType.Fertile) && food > 0 && species.Population < MAX_SIZE)
                    {
                        species.Population++;
                    }
                    if (species.HasFaceUpTrait(CardType.LongNeck))
                    {
                        ((Player)player).PlantFood += species.Eat(1);
                    }
                }
            }
            if (food > 0)
            {
                _wateringHole.AddFood(Math.Min(food, _wateringHole.GetCurrentCapacity()));
            }
            _passed.Clear();
            SetPhase(Phase.FEEDING);
            _turn = (_firstPlayer + _players.Count - 1) % _players.Count;
            NextFeedingTurn();
        }

        /// <summary>
        /// Gives the turn to the next player who has not passed and can still feed; players who
        /// cannot are passed on their behalf. With nobody left the round ends.
        /// </summary>
        private void NextFeedingTurn()
        {
            for (int i = 1; i <= _players.Count; i++)
            {
                int index = (_turn + i) % _players.Count;
                IPlayer player = _players[index];
                if (_passed.Contains(player))
                {
                    continue;
                }
                if (!CanFeed(player))
                {
                    _passed.Add(player);
                    continue;
                }
                _turn = index;
                TurnChanged?.Invoke();
                return;
            }
            EndRound();
        }

        /// <summary>
        /// Hungry species shrink to the food they ate and go extinct at zero; the eaten food is
        /// already in the players' food bags.
        /// </summary>
        private void EndRound()
        {
            foreach (IPlayer player in _players)
            {
                foreach (Species species in player.Species.ToList())
                {
                    species.Population = species.GetFood();
                    species.Clear();
                    RemoveIfExtinct(species);
                }
            }
            if (_isLastRound)
            {
                SetPhase(Phase.GAME_END);
                return;
            }
            _firstPlayer = (_firstPlayer + 1) % _players.Count;
            StartRound();
        }

        private void SetPhase(Phase phase)
        {
            ActivePhase = phase;
            PhaseChanged?.Invoke();
        }

        /// <summary>
        /// Every card of the game, each at its index.
        /// </summary>
        private static List<Card> NewCards()
        {
            List<Card> cards = new List<Card>();
            foreach (FieldInfo trait in typeof(CardType).GetFields())
            {
                string cardType = (string)trait.GetValue(null);
                for (int copy = 0; copy < COPIES_PER_TRAIT; copy++)
                {
                    // Carnivores carry little food (0-2), other cards 1-6.
                    int food = cardType == CardType.Carnivore ? copy % 3 : 1 + (copy + cards.Count) % 6;
                    cards.Add(new Card(cards.Count, cardType, food));
                }
            }
            return cards;
        }

        private static List<int> Indices(IEnumerable<Card> cards)
        {
            return cards.Select(card => card.Index).ToList();
        }

        private void Shuffle(List<Card> cards)
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                int j = _random.Next(i + 1);
                Card card = cards[i];
                cards[i] = cards[j];
                cards[j] = card;
            }
        }
    }
}
