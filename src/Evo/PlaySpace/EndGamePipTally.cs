/*
 * Runs the end-of-game scoreboard. Initialize turns each player's state into display data and
 * draws a random display order, and it also picks which buttons show and their sprites; it must
 * run before EndGameTally. EndGameTally reads each player's logged statistics, builds one
 * nameplate per player in that random order, and starts the CountPipsForPlayers coroutine. The
 * coroutine counts traits, population, meat food and plant food in turn. For each point it flies a
 * pip with SendPip and paints a texture slice with UpdatePipStackTexture. It then sorts players by
 * score, slides the nameplates into rank order, hands out rank or forfeit sprites, and passes
 * control to the discoveries tab, which ends in OnEndGameAnimationsComplete. Every wait reads the
 * shared _speedMultiplier field, so fast-forward takes effect partway through the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Evo.PlaySpace
{
    /// <summary>
    /// Scoreboard controller. PlayerData is kept in player-number order until the final sort. From
    /// then on it is in rank order. EndGameNameTemplates is in display-slot order, and each entry's
    /// PlayerIndex links it back to a player.
    /// </summary>
    public class EndGamePipTally : AnimationEventHandler
    {
        /// <summary>
        /// Holds one entry per display slot, filled by EndGameTally. Slot i shows the player
        /// _endGameOrder[i].
        /// </summary>
        [HideInInspector]
        public List<EndGamePipTallyNameTemplate> EndGameNameTemplates = new List<EndGamePipTallyNameTemplate>();
        /// <summary>
        /// Filled by Initialize in player-number order. PlayerData[i] belongs to player i until the
        /// sort after counting, after which PlayerData[k] is the player ranked k.
        /// </summary>
        [HideInInspector]
        public List<EndGamePipTallyPlayerData> PlayerData = new List<EndGamePipTallyPlayerData>();
        /// <summary>
        /// A permutation of the player indices drawn in Initialize, for example [2, 0, 3, 1] for
        /// four players. It decides which player appears in which nameplate slot.
        /// </summary>
        private List<int> _endGameOrder = new List<int>();
        private List<Tweener> _activeTweeners = new List<Tweener>();
        /// <summary>
        /// Divides every coroutine wait and every transfer-pip tween duration. OnFFButtonClick
        /// raises it to 20.
        /// </summary>
        private float _speedMultiplier = 1.0f;
        /// <summary>
        /// True when the top-ranked player after sorting is the local player. It decides whether
        /// fireworks play.
        /// </summary>
        public bool WinnerIsLocal;

        // Prefabs
        public GameObject EndGameNameTemplatePrefab;
        /// <summary>
        /// Parent of the generated nameplates. The tab handlers show or hide it.
        /// </summary>
        public RectTransform FinalScoresContentParent;
        public RectTransform DiscoveriesContentParent;
        public RectTransform CreatureCreatorContentParent;
        public Button NewGameButton;
        public Button MainMenuButton;
        public Button ShareButton;
        public Button FFButton;
        public Button MinimizeButton;
        public ParticleSystem FireworksSystem;
        public PlayerAvatarManager PlayerAvatars;
        public Shader PipstackShader;
        /// <summary>
        /// Caps how far right a transfer pip travels: the cap is 8 * MaxVisualStack + 5 local
        /// units.
        /// </summary>
        public int MaxVisualStack;
        /// <summary>
        /// Blank texture that is cloned once per nameplate. Each clone is painted pip by pip.
        /// </summary>
        public Texture2D PipstackTextureBase;
        /// <summary>
        /// Indexed by PickSlicedSection, whose results run from 0 to 13, so it needs 14 entries.
        /// </summary>
        public Texture2D[] SlicedSections;
        /// <summary>
        /// Indexed by rank. Ranks 0 through player count minus 2 receive one.
        /// </summary>
        public Sprite[] RankedSprites;
        /// <summary>
        /// Indexed by the PipType value cast to int, one sprite per counted category.
        /// </summary>
        public Sprite[] TransferPipSprites;
        public Sprite ForfeitSprite;
        public RectTransform Menu;
        /// <summary>
        /// Indexed by player number, not by display slot.
        /// </summary>
        public Transform[] PointsBagsInWorld;
        /// <summary>
        /// Fetched in Initialize and read in EndGameTally, so Initialize has to run first.
        /// </summary>
        public EvoStatistics _gameStatistics;

        public EndGameFinalScoresTab FinalScoresTab;
        public EndGameDiscoveriesTab DiscoveriesTab;
        private int _numberOfPlayers;
        private Camera _mainCamera;
        /// <summary>
        /// Anchored x position used once the menu is anchored to the left edge in Initialize.
        /// </summary>
        const int MENU_LEFT_POSITION = 720;

        // Timers
        private const float TIMER_PER_PIP = 0.1f;
        /// <summary>
        /// Pause between categories, divided by _speedMultiplier like every other wait.
        /// </summary>
        private const float TIMER_BETWEEN_TYPES = 0.25f;

        // SFX that require sounds in the SoundManager soundGroups
        private const string SFX_PIP = "Pip Count Round End";
        /// <summary>
        /// First place plays SFX_FIRST and second place plays SFX_SECOND. Every later rank that
        /// gets a sprite plays SFX_THIRD.
        /// </summary>
        private const string SFX_FIRST = "End Game First";
        private const string SFX_SECOND = "End Game Second";
        private const string SFX_THIRD = "End Game Third";

        /// <summary>
        /// Localization term. Its translation is placed inside every button sprite path, so each
        /// language can supply its own button art folder.
        /// </summary>
        const string IMAGE_PATH = "Image_Path";

        /// <summary>
        /// Caches the main camera. EndGameTally uses it to project the points bags onto the canvas.
        /// </summary>
        private void Awake()
        {
            _mainCamera = Camera.main;
        }

        /// <summary>
        /// In sequence mode this picks option 1. In an online match that has started, it leaves the
        /// match and loads the main menu with true. In any other case it reloads the play space.
        /// </summary>
        public void OnRestartGameClick()
        {
            if (EvoManager.Instance.PlaySpaceController.IsSequenceMode)
                EvoManager.Instance.PlaySpaceController.SequenceManager.SelectOption(1);
            else
            {
                if (PlatformManager.Instance.IsInGame && PlatformManager.Instance.HasMatchStarted)
                {
                    PlatformManager.Instance.LeaveMatch();
                    PlatformManager.Instance.LoadMainMenu(true);
                }
                else
                    PlatformManager.Instance.ReloadPlaySpace();
            }
        }
        /// <summary>
        /// In sequence mode this picks option 0. Otherwise it leaves the match when in game, then
        /// loads the main menu.
        /// </summary>
        public void OnMainMenuClick()
        {
            if (EvoManager.Instance.PlaySpaceController.IsSequenceMode)
                EvoManager.Instance.PlaySpaceController.SequenceManager.SelectOption(0);
            else
            {
                if (PlatformManager.Instance.IsInGame)
                    PlatformManager.Instance.LeaveMatch();
                PlatformManager.Instance.LoadMainMenu();
            }
        }

        /// <summary>
        /// Fast-forward. Setting 20 shrinks each later wait twentyfold, so a 0.1 s pip step becomes
        /// 0.005 s. DOKill(true) completes the transfer pips that are in flight, so they snap
        /// straight to their targets.
        /// </summary>
        public void OnFFButtonClick()
        {
            _speedMultiplier = 20.0f;
            // Iterates over display slots, so EndGameTally must already have built
            // EndGameNameTemplates.
            for(int playerIndex = 0; playerIndex < _numberOfPlayers; playerIndex++)
            {
                EndGameNameTemplates[playerIndex].TransferPipTransform.DOKill(true);
            }
            FFButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Renames a player who dropped. It indexes PlayerData by player number, which matches only
        /// before the post-count sort. A nameplate whose text was already set keeps the old name.
        /// </summary>
        public void SetNameOnPlayerDrop(Core.API.IPlayer droppedPlayer)
        {
            PlayerData[droppedPlayer.PlayerNum].PlayerName = droppedPlayer.PlayerName + " AI";
        }

        /// <summary>
        /// Builds PlayerData and _endGameOrder from the player states. It appends to both lists,
        /// and it expects at least one player for the order loop to finish.
        /// </summary>
        public void Initialize(List<Core.API.PlayerState> players)
        {
            // Show the player their discoveries
            DiscoveriesTab.Initialize(players[EvoManager.Instance.LocalPlayerIndex] );
            // Cull tutorial people off of their final scores tab if in game 
            if ((PlatformManager.Instance.IsInGame && PlatformManager.Instance.HasGameStarted) || EvoManager.Instance.PlaySpaceController.IsScriptedSequence)
            {
                // Pins the menu's horizontal anchors to the left edge and places it 720 units in.
                // The fireworks move left to match.
                Menu.anchorMin = new Vector2(0.0f, Menu.anchorMin.y);
                Menu.anchorMax = new Vector2(0.0f, Menu.anchorMax.y);
                Menu.anchoredPosition = new Vector2(MENU_LEFT_POSITION, 0.0f);
                FireworksSystem.gameObject.transform.localPosition = new Vector3(-225, 0, 0);
            }

            // Hide the Minimize and Share buttons during tutorial
            if(EvoManager.Instance.PlaySpaceController.IsSequenceMode && EvoManager.Instance.PlaySpaceController.SequenceManager.SequenceIndex <= 3 )
            {
                MinimizeButton.gameObject.SetActive(false);
                ShareButton.gameObject.SetActive(false);
            }
            _numberOfPlayers = players.Count;

            // Get end game data from players in playspace
            for (var i = 0; i < _numberOfPlayers; i++)
            {
                PlayerData.Add(new EndGamePipTallyPlayerData());

                PlayerData[i].PlayerIndex = i;
                PlayerData[i].PlayerName = players[i].Name;

                // Only the exact string "AI" takes this branch. Enum.Parse throws if the
                // Difficulty or Personality string names no member of its enum.
                if (players[i].Type == "AI")
                {
                    Core.API.AIDifficulty difficulty = (Core.API.AIDifficulty)System.Enum.Parse(typeof(Core.API.AIDifficulty), players[i].Difficulty);
                    Core.API.AIPersonality personality = (Core.API.AIPersonality)System.Enum.Parse(typeof(Core.API.AIPersonality), players[i].Personality);
                    // Avatar variant 0 is requested for every AI.
                    PlayerData[i].AvatarPicture = PlayerAvatars.GetAIAvatarSprite(difficulty, personality, 0);
                    PlayerData[i].AvatarColorPrimary = PlayerAvatars.GetAIPrimaryColor(difficulty, personality);
                    PlayerData[i].AvatarColorSecondary = PlayerAvatars.GetAISecondaryColor(difficulty, personality);
                }
                else
                {
                    PlayerData[i].AvatarPicture = PlayerAvatars.GetAvatarSprite(players[i].PlayerAvatar);
                    PlayerData[i].AvatarColorPrimary = PlayerAvatars.GetPrimaryColor(players[i].PlayerColor);
                    PlayerData[i].AvatarColorSecondary = PlayerAvatars.GetSecondaryColor(players[i].PlayerColor);
                }
            }

            // Randomize the order of the end game results being shown
            int playerIndex = 0;
            // Builds a random permutation by rejection. Each draw repeats until it gives an index
            // not yet used, and the outer loop stops once every player has been added. The last
            // player takes on average as many draws as there are players.
            do
            {
                do
                {
                    // Random.Range with int arguments excludes the maximum, so values run from 0
                    // to _numberOfPlayers - 1.
                    playerIndex = Random.Range(0, _numberOfPlayers);
                }
                while (_endGameOrder.Contains(playerIndex));

                _endGameOrder.Add(playerIndex);
            }
            while (_numberOfPlayers != _endGameOrder.Count);

            _gameStatistics = EvoManager.Instance.GameController.GetGameStatistics();

            // Tutorial has a different set of buttons at the end of the tutorial
            if (EvoManager.Instance.PlaySpaceController.IsSequenceMode)
            {
                // The Review sprite is still assigned below while hidden.
                // OnEndGameAnimationsComplete may show the button later.
                MainMenuButton.gameObject.SetActive(false);

                MainMenuButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Lets-Review_default");
                MainMenuButton.spriteState = new SpriteState()
                {
                    highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Lets-Review_hover")
                };

                // In sequence mode, Continue is visible only when playing a scenario.
                NewGameButton.gameObject.SetActive(EvoManager.Instance.PlaySpaceController.IsScenario);

                NewGameButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Continue_default");
                NewGameButton.spriteState = new SpriteState()
                {
                    highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Continue_hover")
                };
            }
            else
            {
                MainMenuButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Main-Menu_default");
                MainMenuButton.spriteState = new SpriteState()
                {
                    highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_Main-Menu_hover")
                };

                // New Game shows when not in game. In game, it shows only while in the matchmaker,
                // and then either the BG matchmaker is enabled or the platform is unlocked.
                NewGameButton.gameObject.SetActive(!PlatformManager.Instance.IsInGame || (PlatformManager.Instance.IsInGame && PlatformManager.Instance.InMatchmaker 
                        && PlatformManager.Instance.BGMatchmakerEnabled) || (PlatformManager.Instance.IsInGame && PlatformManager.Instance.InMatchmaker 
                        && !PlatformManager.Instance.BGMatchmakerEnabled && PlatformManager.Instance.PlatformUnlocked));

                NewGameButton.image.sprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_New-Game_default");
                NewGameButton.spriteState = new SpriteState()
                {
                    highlightedSprite = Resources.Load<Sprite>("UI/Buttons/" + I2.Loc.LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Scoring/Button_Leather_New-Game_hover")
                };
            }
        }
        /// <summary>
        /// Starts the count. It reads the statistics into PlayerData, creates one nameplate per
        /// slot, and launches the coroutine. The speedMultiplier given here is also the one passed
        /// later to the discoveries tally.
        /// </summary>
        public void EndGameTally(float speedMultiplier)
        {
            // Flags the world-space UI as showing this menu and turns on its score icon before the
            // menu appears.
            EvoManager.Instance.PlaySpaceController.WorldSpaceUI.IsShowingEndGameMenu = true;
            EvoManager.Instance.PlaySpaceController.WorldSpaceUI.ScoreIcon.gameObject.SetActive(true);
            _speedMultiplier = speedMultiplier;
            Menu.gameObject.SetActive(true);

            // Get amount of traits players have
            for(int i = 0; i < _numberOfPlayers; i++)
            {
                // Logged stats are indexed by player number, matching PlayerData before sorting.
                PlayerData[i].TotalPopulation = _gameStatistics.GetLoggedStats()[i][EvoStat.PlayerPopulationScore];
                PlayerData[i].TotalTraits = _gameStatistics.GetLoggedStats()[i][EvoStat.PlayerTraitScore];
                PlayerData[i].TotalMeatFood = _gameStatistics.GetLoggedStats()[i][EvoStat.PlayerGainedMeatFood];
                PlayerData[i].TotalPlantFood = _gameStatistics.GetLoggedStats()[i][EvoStat.PlayerGainedPlantFood];

                // The total score drives ranking. The four category totals drive how many pips are
                // drawn.
                PlayerData[i].PlayerTotalScore = _gameStatistics.GetLoggedStats()[i][EvoStat.PlayerTotalScore];
            }

            // Instantiate the name template for the amount of players
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                // Each slot gets a fresh nameplate instance. The text and image references below
                // are taken from the prefab's child order.
                GameObject nameTemplate = Instantiate(EndGameNameTemplatePrefab);
                RectTransform nameplateTransform = nameTemplate.GetComponent<RectTransform>();
                nameplateTransform.SetParent(FinalScoresContentParent);
                nameplateTransform.localPosition = Vector3.zero;
                nameplateTransform.rotation = Quaternion.identity;
                // Slots stack 160 units apart from y = 265, so slot 0 sits at 265 and slot 3 at
                // -215. The same formula later places ranked nameplates.
                nameplateTransform.anchoredPosition = new Vector2(0, 265.0f - (i * 160.0f));
                nameplateTransform.localScale = Vector3.one;

                EndGameNameTemplates.Add(new EndGamePipTallyNameTemplate());

                // Links slot i to its player. Every later lookup from slot to data goes through
                // this index.
                EndGameNameTemplates[i].PlayerIndex = _endGameOrder[i];
                EndGameNameTemplates[i].ParentTransform = nameplateTransform;

                EndGamePipTallyPlayerData playerInfo = PlayerData[_endGameOrder[i]];

                // Child order in the prefab must be: 2 is the name text, 3/0 the avatar, 4 the
                // rank image, 5 the pip stack with the transfer pip as its child 0, 6 to 9 the
                // four circle totals, 10 the equals sign and 11 the total points text.
                EndGameNameTemplates[i].PlayerNameText = nameplateTransform.GetChild(2).GetComponent<Text>();
                EndGameNameTemplates[i].PlayerNameText.text = playerInfo.PlayerName;
                EndGameNameTemplates[i].AvatarLogic = nameplateTransform.GetChild(3).GetChild(0).GetComponent<ColorAvatar>();
                EndGameNameTemplates[i].AvatarLogic.SetAvatar(playerInfo.AvatarPicture, playerInfo.AvatarColorPrimary, playerInfo.AvatarColorSecondary);
                EndGameNameTemplates[i].RankingSprite = nameplateTransform.GetChild(4).GetComponent<Image>();
                EndGameNameTemplates[i].Pipstack = nameplateTransform.GetChild(5).GetComponent<Image>();
                // Get the blank 2D texture made on runtime by the manager
                EndGameNameTemplates[i].TextureInstance = Instantiate(PipstackTextureBase);
                // Pass in the shader asset that allows us to edit the main texture
                EndGameNameTemplates[i].Pipstack.material = new Material(PipstackShader);
                // Pass in the empty texture, it's color and alpha values will be set with each pip
                EndGameNameTemplates[i].Pipstack.material.mainTexture = EndGameNameTemplates[i].TextureInstance;
                EndGameNameTemplates[i].TransferPipTransform = EndGameNameTemplates[i].Pipstack.transform.GetChild(0).GetComponent<RectTransform>();
                EndGameNameTemplates[i].TransferPip = EndGameNameTemplates[i].TransferPipTransform.GetComponent<Image>();
                EndGameNameTemplates[i].TraitsCircleTotalText = nameplateTransform.GetChild(6).GetChild(0).GetComponent<Text>();
                EndGameNameTemplates[i].PopulationCircleTotalText = nameplateTransform.GetChild(7).GetChild(0).GetComponent<Text>();
                EndGameNameTemplates[i].MeatFoodCircleTotalText = nameplateTransform.GetChild(8).GetChild(0).GetComponent<Text>();
                EndGameNameTemplates[i].PlantFoodCircleTotalText = nameplateTransform.GetChild(9).GetChild(0).GetComponent<Text>();
                EndGameNameTemplates[i].EqualsSign = nameplateTransform.GetChild(10).GetComponent<RectTransform>();
                EndGameNameTemplates[i].TotalPointsUIText = nameplateTransform.GetChild(11).GetChild(0).GetComponent<Text>();
                // The total starts at 0. DisplayScore overwrites it as pips land.
                EndGameNameTemplates[i].TotalPointsUIText.text = (0).ToString();

                // A helper rect under this object, anchored at the bottom-left corner. Its
                // anchoredPosition is therefore measured from that corner, which the canvas
                // conversion below relies on.
                EndGameNameTemplates[i].FoodBagSpawnPoint = new GameObject().AddComponent<RectTransform>();
                EndGameNameTemplates[i].FoodBagSpawnPoint.SetParent(transform);
                EndGameNameTemplates[i].FoodBagSpawnPoint.anchorMin = new Vector2(0.0f, 0.0f);
                EndGameNameTemplates[i].FoodBagSpawnPoint.anchorMax = new Vector2(0.0f, 0.0f);
                EndGameNameTemplates[i].FoodBagSpawnPoint.localScale = Vector3.one;
                // Bag chosen by the slot's player number, so pips fly from that player's own bag.
                Transform playerBags = PointsBagsInWorld[_endGameOrder[i]];
                // Converts the bag's world position to a canvas position scaled to a reference
                // height of 1080. Example: a point at half width on a 16:9 camera gives
                // x = 0.5 * 1920 = 960.
                var screenSpace = _mainCamera.WorldToScreenPoint(playerBags.position + Vector3.forward);
                float verticalFraction = screenSpace.y / Screen.height;
                float horizontalFraction = screenSpace.x / Screen.width;
                EndGameNameTemplates[i].FoodBagSpawnPoint.anchoredPosition = new Vector2((horizontalFraction * (1080f * _mainCamera.aspect)), (verticalFraction * 1080f));

                // Local x of the first pip's landing spot. SendPip adds 8 per pip, giving 13, 21,
                // 29 and so on.
                EndGameNameTemplates[i].CurrentHorizontalStackPosition = 13;
            }

            // The coroutine drives the rest of the sequence, ending in AutoSwitchToDiscoveriesTab.
            StartCoroutine(CountPipsForPlayers(speedMultiplier));
        }

        // Moves one pip from the gameobject world to the UI rect transform pip stacker
        private void SendPip(int nameTemplateIndex, int pipTypeIndex, float time, int pipCount)
        {
            const int Pip_Height = 8;    // In pixels, these are all the height of the flat U part of the pip sprite which will stack
            const int Pip_Half_Width = 5; // In pixels, half of the 10 pixels wide pip sprite's width -- this gets put back down at the end to fill perfect gaps

            // Turn on and set the sprite of the transfer pip embedded in the nameplate
            EndGameNameTemplates[nameTemplateIndex].TransferPip.enabled = true;
            // pipTypeIndex selects the sprite for the category being counted.
            EndGameNameTemplates[nameTemplateIndex].TransferPip.sprite = TransferPipSprites[pipTypeIndex];

            // The pip starts at half scale on the bag's spawn point. The scale tween and the move
            // tween both last `time`, which matches the coroutine's wait, so the pip lands just as
            // the texture is painted.
            EndGameNameTemplates[nameTemplateIndex].TransferPipTransform.localScale = Vector3.one * 0.5f;
            EndGameNameTemplates[nameTemplateIndex].TransferPipTransform.position = EndGameNameTemplates[nameTemplateIndex].FoodBagSpawnPoint.position;
            // Size up from smaller
            EndGameNameTemplates[nameTemplateIndex].TransferPipTransform.DOScale(Vector3.one, time);
            // Place pip on top of stack by moving it 8 px along
            EndGameNameTemplates[nameTemplateIndex].TransferPipTransform.DOLocalMove(new Vector3(Mathf.Min((Pip_Height * MaxVisualStack) + Pip_Half_Width, EndGameNameTemplates[nameTemplateIndex].CurrentHorizontalStackPosition), -32, 0), time);
            // Advances after the tween is issued, so the next pip lands 8 units further right.
            EndGameNameTemplates[nameTemplateIndex].CurrentHorizontalStackPosition += Pip_Height;
        }

        // Returns the sliced section of the whole stack texture -- will vary based on 4 types of pips
        public Texture2D PickSlicedSection(int previousPipType, int currentPipType)
        {
            int sectionIndex = 0;

            switch (currentPipType)
            {
                // Switch Case follows the descending order that pips are counted in.
                case 1: // Traits
                    switch (previousPipType)
                    {
                        case 0: sectionIndex = 0; break;
                        case 1: sectionIndex = 1; break;
                    }
                    break;
                case 2: // Population
                    switch (previousPipType)
                    {
                        case 0: sectionIndex = 2; break;
                        case 1: sectionIndex = 3; break;
                        case 2: sectionIndex = 4; break;
                    }
                    break;
                case 3: // MeatFood
                    switch (previousPipType)
                    {
                        case 0: sectionIndex = 5; break;
                        case 1: sectionIndex = 6; break;
                        case 2: sectionIndex = 7; break;
                        case 3: sectionIndex = 8; break;
                    }
                    break;
                case 4: // PlantFood
                    switch (previousPipType)
                    {
                        case 0: sectionIndex = 9; break;
                        case 1: sectionIndex = 10; break;
                        case 2: sectionIndex = 11; break;
                        case 3: sectionIndex = 12; break;
                        case 4: sectionIndex = 13; break;
                    }
                    break;
            }

            return SlicedSections[sectionIndex];
        }

        // Draws and writes sub-texture into the instance of the empty base texture that each player has.
        private void UpdatePipStackTexture(EndGamePipTallyNameTemplate nameplateInfo, EndGamePipTallyPlayerData playerInfo, int pipTypeIndex, int pipCount, int pipCountOfType)
        {
            const int Pip_Sprite_PixelWidth = 8;
            const int SPRITE_PIXEL_RIGHT_EXTRA = 18;
            const int PIP_STACK_PIXEL_HEIGHT = 64;

            // Pips past the 100th are counted and scored but not drawn.
            if (pipCount > 100)
            {
                return;
            }

            // Just in case it wasn't enabled for some reason
            if (!nameplateInfo.Pipstack.enabled)
                nameplateInfo.Pipstack.enabled = true;

            // The first pip of a category takes a joining slice. Its "previous" type is the latest
            // earlier category with a nonzero total. The second pip switches to the same-type
            // slice. From the third pip on no branch matches, so CurrentSlicedSection keeps that
            // same-type slice.
            switch (pipTypeIndex)
            {
                case 0: // Traits 
                    if (pipCountOfType == 0)
                        nameplateInfo.CurrentSlicedSection = PickSlicedSection(0, 1);
                    else if (pipCountOfType == 1)
                        nameplateInfo.CurrentSlicedSection = PickSlicedSection(1, 1);
                    break;
                case 1: // Population
                    if (pipCountOfType == 0)
                    {
                        // A player with no traits starts the stack with population, so the
                        // "nothing before" slice is chosen.
                        if (playerInfo.TotalTraits > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(1, 2);
                        else
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(0, 2);
                    }
                    else if (pipCountOfType == 1)
                        nameplateInfo.CurrentSlicedSection = PickSlicedSection(2, 2);
                    break;
                case 2: // MeatFood
                    if (pipCountOfType == 0)
                    {               
                        // Meat, Population, Trait
                        if (playerInfo.TotalPopulation > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(2, 3);
                        // Meat, Trait
                        else if (playerInfo.TotalTraits > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(1, 3);
                        // Meat
                        else
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(0, 3);
                    }
                    else if (pipCountOfType == 1)
                        nameplateInfo.CurrentSlicedSection = PickSlicedSection(3, 3);
                    break;
                case 3: // PlantFood
                    if (pipCountOfType == 0)
                    {
                        // Plant, Meat, Population, Trait
                        if (playerInfo.TotalMeatFood > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(3, 4);
                        // Plant, Population, Trait
                        else if (playerInfo.TotalPopulation > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(2, 4);
                        // Plant, Trait
                        else if (playerInfo.TotalTraits > 0)
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(1, 4);
                        // Plant
                        else
                            nameplateInfo.CurrentSlicedSection = PickSlicedSection(0, 4);
                    }
                    else if (pipCountOfType == 1)
                        nameplateInfo.CurrentSlicedSection = PickSlicedSection(4, 4);
                    break;
            }

            // Copies a 26 x 64 block from the slice, which is one 8-pixel pip step plus 18 pixels
            // of overhang. Each slice texture must be at least that size.
            nameplateInfo.CurrentSlicedPixels = nameplateInfo.CurrentSlicedSection.GetPixels(0, 0, 26, 64);

            //Set sliced part of Pipstack on the base, shifting by step and then place x pixels up
            nameplateInfo.TextureInstance.SetPixels((((pipCount * Pip_Sprite_PixelWidth)) - Pip_Sprite_PixelWidth),
                                0,
                                Pip_Sprite_PixelWidth + SPRITE_PIXEL_RIGHT_EXTRA,
                                PIP_STACK_PIXEL_HEIGHT,
                                nameplateInfo.CurrentSlicedPixels);
            // Uploads the edited pixels to the GPU without regenerating mipmaps. Until this runs,
            // the change is not visible.
            nameplateInfo.TextureInstance.Apply(false);
        }

        /// <summary>
        /// Copies the running total into the nameplate text. The coroutine calls it after the pip's
        /// flight, so the number rises as the pip lands.
        /// </summary>
        private void DisplayScore(int nameTemplateIndex)
        {
            EndGameNameTemplates[nameTemplateIndex].TotalPointsUIText.text = EndGameNameTemplates[nameTemplateIndex].TotalPoints.ToString();
        }

        /// <summary>
        /// One point per pip. It is called before SendPip, so the total counts the pip that is in
        /// flight.
        /// </summary>
        private void IncreasePipCount(int nameTemplateIndex)
        {
            EndGameNameTemplates[nameTemplateIndex].TotalPoints += 1;
        }

        // Pips will Count at rate of 1 per 0.1f, 1 per 0.25f between types
        private IEnumerator CountPipsForPlayers(float speedMultiplier)
        {
            // One-second lead-in before the first category.
            yield return new WaitForSeconds(1.0f / _speedMultiplier);

            // The round count is the highest trait total of any player. With traits of 3, 5 and 0,
            // five rounds run: the first player stops after round 3 and the third player gets
            // none.
            int maxPipsInSection = 0;
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                if (PlayerData[i].TotalTraits > maxPipsInSection)
                    maxPipsInSection = PlayerData[i].TotalTraits;
            } 

            for (int i = 0; i < maxPipsInSection; i++)
            {
                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    // Animate the pip moving with a tween 
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalTraits > i)
                    {
                        IncreasePipCount(nameTemplateIndex);
                        SendPip(nameTemplateIndex, (int)PipType.TraitsPiptype, TIMER_PER_PIP / _speedMultiplier, EndGameNameTemplates[nameTemplateIndex].TotalPoints);
                    }
                }
                // One sound per round, not per pip, so simultaneous pips share a single sound.
                MasterAudio.PlaySoundAndForget(SFX_PIP);
                yield return new WaitForSeconds(TIMER_PER_PIP / _speedMultiplier);

                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalTraits > i)
                    {
                        DisplayScore(nameTemplateIndex);

                        // Change the circle text
                        EndGameNameTemplates[nameTemplateIndex].TraitsCircleTotalText.text = (i + 1).ToString();

                        // The running total sets the paint position, so categories continue one
                        // stack without gaps. i selects the joining or same-type slice.
                        UpdatePipStackTexture(EndGameNameTemplates[nameTemplateIndex], PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex],
                                      (int)PipType.TraitsPiptype, EndGameNameTemplates[nameTemplateIndex].TotalPoints, i);

                        // Rests the pip stacking transfer pip at default values for next pip iteration
                        EndGameNameTemplates[nameTemplateIndex].TransferPip.enabled = false;
                    }
                }
            }

            // After the pause, population is counted the same way as traits, continuing each
            // player's stack.
            yield return new WaitForSeconds(TIMER_BETWEEN_TYPES / _speedMultiplier);
            maxPipsInSection = 0;
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                if (PlayerData[i].TotalPopulation > maxPipsInSection)
                    maxPipsInSection = PlayerData[i].TotalPopulation;
            }
            for (int i = 0; i < maxPipsInSection; i++)
            {
                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalPopulation > i)
                    {
                        IncreasePipCount(nameTemplateIndex);
                        SendPip(nameTemplateIndex, (int)PipType.PopulationPiptype, TIMER_PER_PIP / _speedMultiplier, EndGameNameTemplates[nameTemplateIndex].TotalPoints);
                    }
                }
                MasterAudio.PlaySoundAndForget(SFX_PIP);
                yield return new WaitForSeconds(TIMER_PER_PIP / _speedMultiplier);

                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalPopulation > i)
                    {
                        DisplayScore(nameTemplateIndex);

                        // Change the circle text
                        EndGameNameTemplates[nameTemplateIndex].PopulationCircleTotalText.text = (i + 1).ToString();

                        UpdatePipStackTexture(EndGameNameTemplates[nameTemplateIndex], PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex],
                                      (int)PipType.PopulationPiptype, EndGameNameTemplates[nameTemplateIndex].TotalPoints, i);

                        EndGameNameTemplates[nameTemplateIndex].TransferPip.enabled = false;
                    }
                }
            }

            // Meat food follows, with its first pip joining onto population, traits or nothing,
            // whichever came last.
            yield return new WaitForSeconds(TIMER_BETWEEN_TYPES / _speedMultiplier);
            maxPipsInSection = 0;
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                if (PlayerData[i].TotalMeatFood > maxPipsInSection)
                    maxPipsInSection = PlayerData[i].TotalMeatFood;
            }
            for (int i = 0; i < maxPipsInSection; i++)
            {
                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalMeatFood > i)
                    {
                        IncreasePipCount(nameTemplateIndex);
                        SendPip(nameTemplateIndex, (int)PipType.MeatPiptype, TIMER_PER_PIP / _speedMultiplier, EndGameNameTemplates[nameTemplateIndex].TotalPoints);
                    }
                }
                MasterAudio.PlaySoundAndForget(SFX_PIP);
                yield return new WaitForSeconds(TIMER_PER_PIP / _speedMultiplier);

                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalMeatFood > i)
                    {
                        DisplayScore(nameTemplateIndex);

                        // Change the circle text
                        EndGameNameTemplates[nameTemplateIndex].MeatFoodCircleTotalText.text = (i + 1).ToString();

                        UpdatePipStackTexture(EndGameNameTemplates[nameTemplateIndex], PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex],
                                      (int)PipType.MeatPiptype, EndGameNameTemplates[nameTemplateIndex].TotalPoints, i);

                        EndGameNameTemplates[nameTemplateIndex].TransferPip.enabled = false;
                    }
                }
            }

            // Plant food is counted last.
            yield return new WaitForSeconds(TIMER_BETWEEN_TYPES / _speedMultiplier);
            maxPipsInSection = 0;
            for (int i = 0; i < _numberOfPlayers; i++)
            {
                if (PlayerData[i].TotalPlantFood > maxPipsInSection)
                    maxPipsInSection = PlayerData[i].TotalPlantFood;
            }
            for (int i = 0; i < maxPipsInSection; i++)
            {
                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalPlantFood > i)
                    {
                        IncreasePipCount(nameTemplateIndex);
                        SendPip(nameTemplateIndex, (int)PipType.PlantPiptype, TIMER_PER_PIP / _speedMultiplier, EndGameNameTemplates[nameTemplateIndex].TotalPoints);
                    }
                }
                MasterAudio.PlaySoundAndForget(SFX_PIP);
                yield return new WaitForSeconds(TIMER_PER_PIP / _speedMultiplier);

                for (int nameTemplateIndex = 0; nameTemplateIndex < _numberOfPlayers; nameTemplateIndex++)
                {
                    if (PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex].TotalPlantFood > i)
                    {
                        DisplayScore(nameTemplateIndex);

                        // Change the circle text
                        EndGameNameTemplates[nameTemplateIndex].PlantFoodCircleTotalText.text = (i + 1).ToString();

                        UpdatePipStackTexture(EndGameNameTemplates[nameTemplateIndex], PlayerData[EndGameNameTemplates[nameTemplateIndex].PlayerIndex],
                                      (int)PipType.PlantPiptype, EndGameNameTemplates[nameTemplateIndex].TotalPoints, i);

                        EndGameNameTemplates[nameTemplateIndex].TransferPip.enabled = false;
                    }
                }
            }

            // Two-second pause so the final totals can be read before the reorder.
            yield return new WaitForSeconds(2.0f / _speedMultiplier);

            // Update rankings based off score
            PlayerData.Sort(SortByScore);

            // PlayerData[0] is the winner after the sort.
            WinnerIsLocal = PlayerData[0].PlayerIndex == EvoManager.Instance.LocalPlayerIndex;

            // For each rank i, finds the slot showing that player and slides it to y = 265 - 160 *
            // i. The slide lasts 1 second regardless of the speed multiplier.
            for(int i = 0; i < _numberOfPlayers; i++ )
                for(int j = 0; j < _numberOfPlayers; j++ )
                if( PlayerData[i].PlayerIndex == EndGameNameTemplates[j].PlayerIndex)
                    EndGameNameTemplates[j].ParentTransform.DOAnchorPos( new Vector2( 0, 265 - (i * 160.0f) ), 1.0f );

            yield return new WaitForSeconds(2.0f / _speedMultiplier);
            if (WinnerIsLocal)
                FireworksSystem.gameObject.SetActive(true);

            // Awards sprites from rank 0 through the second-to-last rank, one every half second
            // scaled by speed. The last place is handled after the loop.
            for (int i = 0; i < _numberOfPlayers - 1; i++)
            {

                for (int j = 0; j < _numberOfPlayers; j++)
                {
                    if (PlayerData[i].PlayerIndex == EndGameNameTemplates[j].PlayerIndex)
                    {
                        // Rank 0 plays the first sound, rank 1 the second, and rank 2 and beyond
                        // the third.
                        MasterAudio.PlaySoundAndForget(i == 0 ? SFX_FIRST : (i == 1 ? SFX_SECOND : SFX_THIRD));
                        // Swap in the correct ranking sprite based on index in the list (presorted after updatescore function)
                        EndGameNameTemplates[j].RankingSprite.sprite = RankedSprites[i];
                        // Show a forfeit flag if the player was originally a human
                        if(ShowForfeitFlagForPlayer(i, j))
                            EndGameNameTemplates[j].RankingSprite.sprite = ForfeitSprite;
                        // The sprite appears at triple size and shrinks to 1 over 0.25 s,
                        // unaffected by the speed multiplier.
                        EndGameNameTemplates[j].RankingSprite.GetComponent<RectTransform>().localScale = Vector3.one * 3.0f;
                        EndGameNameTemplates[j].RankingSprite.enabled = true;
                        EndGameNameTemplates[j].RankingSprite.GetComponent<RectTransform>().DOScale(1.0f, TIMER_BETWEEN_TYPES);

                        break;
                    }
                }

                yield return new WaitForSeconds(0.5f / _speedMultiplier);
            }

            // Last place gets no rank sprite. Its nameplate shows a popped-in forfeit flag only if
            // ShowForfeitFlagForPlayer returns true.
            int lastPlayerIndex = _numberOfPlayers - 1;
            for(int j = 0; j < _numberOfPlayers; j++)
            {
                if (PlayerData[lastPlayerIndex].PlayerIndex == EndGameNameTemplates[j].PlayerIndex)
                {
                    if(ShowForfeitFlagForPlayer(lastPlayerIndex, j))
                    {
                        EndGameNameTemplates[j].RankingSprite.sprite = ForfeitSprite;
                        EndGameNameTemplates[j].RankingSprite.GetComponent<RectTransform>().localScale = Vector3.one * 3.0f;
                        EndGameNameTemplates[j].RankingSprite.enabled = true;
                        EndGameNameTemplates[j].RankingSprite.GetComponent<RectTransform>().DOScale(1.0f, TIMER_BETWEEN_TYPES);
                    }
                    break;
                }
            }

            // Counting is over, so fast-forward no longer applies.
            FFButton.gameObject.SetActive(false);

            // Cycle to discoveries tab after relative speed seconds
            AutoSwitchToDiscoveriesTab( speedMultiplier );
        }

        // Visually indicate that the player has had their game forfeited
        private bool ShowForfeitFlagForPlayer(int playerDataIndex, int nameplateIndex)
        {
            int playerIndex = PlayerData[playerDataIndex].PlayerIndex;
            Core.API.PlayerType playerType = EvoManager.Instance.EvoAPI.Players[playerIndex].PlayerType;
            Core.API.OriginalPlayerType playerOriginalType = EvoManager.Instance.EvoAPI.Players[playerIndex].OriginalType;
            if (playerType == Core.API.PlayerType.AI && playerOriginalType != Core.API.OriginalPlayerType.AI)
            {
                EndGameNameTemplates[nameplateIndex].RankingSprite.GetComponent<ForfeitToolTip>().ShowToolTip = true;
                return true;
            }
            return false;
        }

        // Once animations are complete: open the chat in online games, or continue the scripted sequence
        public void OnEndGameAnimationsComplete()
        {
            if (PlatformManager.Instance.IsInGame && PlatformManager.Instance.HasGameStarted && !EvoManager.Instance.PlaySpaceController.UIController.PlaySpaceChat.IsChatOpen)
                EvoManager.Instance.PlaySpaceController.UIController.PlaySpaceChatButton.OnChatClick();
            else if (EvoManager.Instance.PlaySpaceController.IsScriptedSequence)
            {
                MainMenuButton.gameObject.SetActive(PlatformManager.Instance.SelectedSequenceIndex == 0);
                NewGameButton.gameObject.SetActive(true);
                EvoManager.Instance.PlaySpaceController.SequenceManager.OnEndGame();
            }
        }

        /// <summary>
        /// Comparison for List.Sort. Comparing B to A puts higher scores first. Ties go to more
        /// traits, then more population. For example, two players both at 30 points with 10 and 12
        /// traits put the 12-trait player first. If all three values match, it returns 0.
        /// </summary>
        static int SortByScore(EndGamePipTallyPlayerData playerA, EndGamePipTallyPlayerData playerB)
        {
            int result = playerB.PlayerTotalScore.CompareTo(playerA.PlayerTotalScore);

            // Break Ties when pip score is equal
            if (result == 0)
            {
                result = playerB.TotalTraits.CompareTo(playerA.TotalTraits);
                if (result == 0)
                    result = playerB.TotalPopulation.CompareTo(playerA.TotalPopulation);
            }

            return result;
        }

        /// <summary>
        /// Shows the scores panel and hides discoveries, deselecting the discoveries tab so only
        /// one tab looks active.
        /// </summary>
        public void OnFinalScoresTabClick()
        {
            FinalScoresContentParent.gameObject.SetActive(true);
            DiscoveriesContentParent.gameObject.SetActive(false);
            DiscoveriesTab.OnDeselectTab();
        }

        /// <summary>
        /// Gets the discoveries animation. If one exists, it waits 3 s divided by speedMultiplier,
        /// switches to the discoveries tab only when the player has progression, plays the
        /// animation, then finishes. If none exists, it finishes at once. It uses the speed passed
        /// to EndGameTally, not the fast-forwarded field.
        /// </summary>
        public void AutoSwitchToDiscoveriesTab(float speedMultiplier)
        {
            // Build the tween based on the progression queue
            var sequenceOfProgression = DiscoveriesTab.OnEndGameDiscoveriesTally( speedMultiplier );

            // If sequence exists: wait, switch over to discoveries if there is progression, animate tween, then finish
            if( sequenceOfProgression != null )
            {
                var completeSequenceOfEvents = DOTween.Sequence();

                completeSequenceOfEvents.AppendInterval(3.0f / speedMultiplier);

                if (DiscoveriesTab.PlayerHasProgression())
                    completeSequenceOfEvents.AppendCallback(() => { DiscoveriesTab.OnButtonClick(true); });

                completeSequenceOfEvents.Append(sequenceOfProgression);

                completeSequenceOfEvents.OnComplete(() => { OnEndGameAnimationsComplete(); });
            }
            else
                OnEndGameAnimationsComplete();
        }

        /// <summary>
        /// Mirror of OnFinalScoresTabClick.
        /// </summary>
        public void OnDiscoveriesTabClick()
        {
            FinalScoresContentParent.gameObject.SetActive(false);
            DiscoveriesContentParent.gameObject.SetActive(true);
            FinalScoresTab.OnDeselectTab();
        }

        /// <summary>
        /// Runs as a coroutine so the capture can wait for the end of the frame.
        /// </summary>
        public void OnShareClick()
        {
            StartCoroutine(ShareScreenshot());
        }

        IEnumerator ShareScreenshot()
        {
            // ReadPixels must run after the frame finishes rendering, so the whole menu is in the
            // screen buffer.
            yield return new WaitForEndOfFrame();
            // The name comes from the local time to the second, so two shares in the same second
            // write the same file and the second overwrites the first.
            string filename = "share-" + System.DateTime.Now.ToString("MMddyyyy-HHmmss") + ".png";
            string screenshotPath = System.IO.Path.Combine(Application.temporaryCachePath, filename);
            // Screen-sized RGB24 texture without mipmaps, so the capture has no alpha channel.
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
            //Encode texture into PNG
            System.IO.File.WriteAllBytes(screenshotPath, screenshot.EncodeToPNG());
            //Destroy texture
            Object.Destroy(screenshot);

            // Hands the saved PNG path to the NativeShare plugin and opens its share flow.
            NativeShare imageShare = new NativeShare();
            imageShare.AddFile(screenshotPath);
            imageShare.Share();
        }
    }
}
