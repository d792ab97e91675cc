/*
 * Drives the main menu: the online button's look, the countdown to the next free online game, the
 * postcard, the news list and the routes into local and online play. Awake reads PlatformManager
 * once to pick the online button sprites and the postcard. Update then polls it every frame,
 * switching the button when the paid or free-game state changes and rebuilding the countdown text.
 * Update also rebuilds the news view when the item count changes, opens an announcement alert for
 * a newly selected line and reports lines the view marks as read back to PlatformManager.
 */
using System.Collections.Generic;
using System.Text;
using EvoNews;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evo.FieldGuide
{
   /// <summary>
   /// Field guide main menu class.
   /// </summary>
   public sealed class FieldGuideMainMenu : FieldGuidePages
   {
      public Button                 LocalButton;
      public Button                 OnlineButton;
      public TextMeshProUGUI        MPStatusText;
      public EvoNewsView            NewsView;
      public GameObject             PostcardContainer;
      public Image                  Postcard;
      /// <summary>
      /// Index of the news line whose alert is being shown, or -1 when none.
      /// </summary>
      public int                    SelectedNews {get; private set;}
      /// <summary>
      /// Indexed by PlatformManager.Postcard; PostcardLinks is read with the same index, so the two
      /// lists are kept in the same order.
      /// </summary>
      public List<Sprite>           PostcardImages = new List<Sprite>();
      public List<string>           PostcardLinks = new List<string>();
      /// <summary>
      /// Capacity and maximum capacity are both 100, so the countdown is rebuilt in one reused
      /// buffer; appending past 100 characters throws ArgumentOutOfRangeException.
      /// </summary>
      private StringBuilder         _nextTime = new StringBuilder(100, 100);

      /// <summary>
      /// _paid and _hasFreeGame record which button look is applied, so Update restyles the button
      /// only when the state changes.
      /// </summary>
      private bool                  _paid;
      private bool                  _hasFreeGame;
      private Sprite                _onlinePaidDefault;
      private Sprite                _onlinePaidHover;
      private Sprite                _onlineDisabled;
      private Sprite                _onlineUnpaidDefault;
      private Sprite                _onlineUnpaidHover;

      private float                 _rechargeTime;

      const int  FULL_HOUR          = 3600; //seconds
      const string IMAGE_PATH       = "Image_Path";
      const string NEXT_GAME_IN     = "Next_Game_In";
      const string NEXT_GAME_HOURS  = "Next_Game_Hours";
      const string NEXT_GAME_MINUTES = "Next_Game_Minutes";
      const string NEXT_GAME_SECONDS = "Next_Game_Seconds";

      void Awake()
      {
         _onlinePaidDefault = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Menu/Button_Main_Online-Game_Default");
         _onlinePaidHover = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Menu/Button_Main_Online-Game_Hover");
         _onlineDisabled = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Menu/Button_Main_Online-Game_Disabled");
         _onlineUnpaidDefault = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Menu/Button_Main_Online-Game-Free_Default");
         _onlineUnpaidHover = Resources.Load<Sprite>("UI/Buttons/" + LocalizationManager.GetTermTranslation(IMAGE_PATH) + "Menu/Button_Main_Online-Game-Free_Hover");

         _paid = PlatformManager.Instance.PlatformUnlocked;
         // A free online game is available when the multiplayer currency is above zero.
         _hasFreeGame = PlatformManager.Instance.StatMPCurrency > 0;

         // Paid takes priority over a free game; with neither, the button uses the disabled sprite
         // for every state.
         OnlineButton.image.sprite = _paid ? _onlinePaidDefault :(_hasFreeGame ? _onlineUnpaidDefault : _onlineDisabled);
         OnlineButton.spriteState = new SpriteState{highlightedSprite = _paid ? _onlinePaidHover : (_hasFreeGame ? _onlineUnpaidHover : _onlineDisabled), disabledSprite = _onlineDisabled};
         // The status text, which carries the countdown, shows only when the player has neither
         // paid nor a free game.
         MPStatusText.gameObject.SetActive(!(_paid || _hasFreeGame));

         // The postcard shows only when the index falls within PostcardImages; a negative value
         // hides it.
         PostcardContainer.SetActive(PlatformManager.Instance.Postcard >= 0 && PlatformManager.Instance.Postcard < PostcardImages.Count);
         if (PlatformManager.Instance.Postcard >= 0 && PlatformManager.Instance.Postcard < PostcardImages.Count)
         {
            Postcard.sprite = PostcardImages[PlatformManager.Instance.Postcard];
         }
      }

      void Update()
      {
         // A private game, hosted from the team page or joined by an invitation, opens the online
         // scroll on its lobby.
         if (PlatformManager.Instance.InPrivateGame && !FieldGuideManager.OnlineScroll.OpenToPrivateLobby)
         {
            // Set before opening, so the check fails on later frames and the scroll is not
            // reopened every frame.
            FieldGuideManager.OnlineScroll.OpenToPrivateLobby = true;
            FieldGuideManager.OpenOnlineScroll();
         }
         // While offline the button is not interactable and shows its disabled sprite.
         OnlineButton.interactable = PlatformManager.Instance.Online;
         // Unlocking switches the button once to the paid look; _paid is not cleared again in this
         // method.
         if (PlatformManager.Instance.PlatformUnlocked && !_paid)
         {
            OnlineButton.image.sprite = _onlinePaidDefault;
            OnlineButton.spriteState = new SpriteState {highlightedSprite = _onlinePaidHover, disabledSprite = _onlineDisabled};
            MPStatusText.gameObject.SetActive(false);
            _paid = true;
         }
         else if (!PlatformManager.Instance.PlatformUnlocked && PlatformManager.Instance.StatMPCurrency > 0 && !_hasFreeGame)
         {
            OnlineButton.image.sprite = _onlineUnpaidDefault;
            OnlineButton.spriteState = new SpriteState {highlightedSprite = _onlineUnpaidHover, disabledSprite = _onlineDisabled};
            MPStatusText.gameObject.SetActive(false);
            _hasFreeGame = true;
         }
         else if (!PlatformManager.Instance.PlatformUnlocked && PlatformManager.Instance.StatMPCurrency <= 0)
         {
            // Going from a free game to none switches back to the disabled look and shows the
            // countdown.
            if (_hasFreeGame)
            {
               OnlineButton.image.sprite = _onlineDisabled;
               OnlineButton.spriteState = new SpriteState {highlightedSprite = _onlineDisabled, disabledSprite = _onlineDisabled};
               MPStatusText.gameObject.SetActive(true);
               _hasFreeGame = false;
            }

            // Emptied and rebuilt on every frame while no game is available.
            _nextTime.Length = 0;
            _nextTime.Append(LocalizationManager.GetTermTranslation(NEXT_GAME_IN));
            _nextTime.Append(' ');
            // StatMPTime is in seconds. Above an hour it shows hours and minutes: 5430 gives 1
            // hour and 30 minutes. Exactly 3600 falls to the other branch and shows 60 minutes 0
            // seconds, and 125 gives 2 minutes 5 seconds.
            if (PlatformManager.Instance.StatMPTime > FULL_HOUR)
            {
               _nextTime.Append((int)(PlatformManager.Instance.StatMPTime / 60f / 60f));
               _nextTime.Append(' ');
               _nextTime.Append(LocalizationManager.GetTermTranslation(NEXT_GAME_HOURS));
               _nextTime.Append(' ');
               _nextTime.Append((int)((PlatformManager.Instance.StatMPTime / 60f) % 60f));
               _nextTime.Append(' ');
               _nextTime.Append(LocalizationManager.GetTermTranslation(NEXT_GAME_MINUTES));
            }
            else
            {
               _nextTime.Append((int)(PlatformManager.Instance.StatMPTime / 60f));
               _nextTime.Append(' ');
               _nextTime.Append(LocalizationManager.GetTermTranslation(NEXT_GAME_MINUTES));
               _nextTime.Append(' ');
               _nextTime.Append((int)(PlatformManager.Instance.StatMPTime % 60f));
               _nextTime.Append(' ');
               _nextTime.Append(LocalizationManager.GetTermTranslation(NEXT_GAME_SECONDS));
            }
            MPStatusText.text = _nextTime.ToString();
         }

         // The view is rebuilt only when its line count differs from PlatformManager's item count.
         if (PlatformManager.Instance.NewsItems.Count != NewsView.DataSource.Count)
         {
            NewsView.DataSource.Clear();
            // Walks the items backwards, so the last item in NewsItems becomes the first line in
            // the view; each line's Read flag comes from ReadNews.
            for (int i = PlatformManager.Instance.NewsItems.Count - 1; i >= 0; i--)
            {
               NewsView.DataSource.Add(new EvoNewsLine {ID = PlatformManager.Instance.NewsItems[i].ID, Title = PlatformManager.Instance.NewsItems[i].Title, Message = PlatformManager.Instance.NewsItems[i].Message, Read = PlatformManager.Instance.ReadNews.Contains(PlatformManager.Instance.NewsItems[i].ID)});
            }
            SelectedNews = -1;
         }

         for (int i = 0; i < NewsView.DataSource.Count; i++)
         {
            if (NewsView.DataSource[i].Selected && i != SelectedNews)
            {
               // SelectedNews holds the line's index only for the duration of the
               // ShowAnnouncementAlert call; the selection is then cleared so one click opens one
               // alert.
               SelectedNews = i;
               FieldGuideManager.ShowAnnouncementAlert();
               SelectedNews = -1;
               NewsView.ClearSelected();
            }

            // A line the view marks as read that PlatformManager does not yet list is reported
            // through MarkAsReadNews, keeping the two in step.
            if (NewsView.DataSource[i].Read && !PlatformManager.Instance.ReadNews.Contains(NewsView.DataSource[i].ID))
            {
               PlatformManager.Instance.MarkAsReadNews(NewsView.DataSource[i].ID);
            }
         }
      }

      public void OnPostcardClick()
      {
         // Uses the same range check as the postcard display, so a click while no postcard is
         // shown does nothing.
         if (PlatformManager.Instance.Postcard >= 0 && PlatformManager.Instance.Postcard < PostcardImages.Count)
         {
            Application.OpenURL(PostcardLinks[PlatformManager.Instance.Postcard]);
         }
      }

      /// <summary>
      /// On local game clicked.
      /// </summary>
      public void OnLocalGameClick()
      {
         FieldGuideManager.OpenLocalScroll();
      }

      /// <summary>
      /// On online game clicked.
      /// </summary>
      public void OnOnlineGameClick()
      {
         // Clicks made while offline are ignored.
         if (!PlatformManager.Instance.Online)
         {
            return;
         }

         // Order matters: a missing email prompts account completion before the out-of-date check
         // is made.
         if (string.IsNullOrEmpty(PlatformManager.Instance.Email))
         {
            FieldGuideManager.CompleteAccountAlert();
         }
         else if (PlatformManager.Instance.IsLoggedIn && PlatformManager.Instance.OutOfDate)
         {
            FieldGuideManager.ShowOutOfDateAlert();
         }
         else
         {
            // Both open flags are cleared so the online scroll opens on its default page, not on
            // the matchmaker or a private lobby.
            FieldGuideManager.OnlineScroll.OpenToMatchmaker = false;
            FieldGuideManager.OnlineScroll.OpenToPrivateLobby = false;
            FieldGuideManager.OpenOnlineScroll();
         }
      }
   }
}
