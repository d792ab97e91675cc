/*
 * Tests for the menu scene's field-guide menu, built by hand under PlatformManager and
 * PlayFabServer, that call each page's click handlers directly and then check UI state,
 * PlatformManager settings and the server's records. Most tests call MenuScene first to set up
 * save data and choose online or offline. Some then call Register to log in, and then Menu to
 * build the guide, so the pages start from that state. FrameRunner advances frames or seconds so
 * that server callbacks, fades and scene loads can finish before the asserts. Shown checks pages
 * against the manager that Menu last stored in _m. Belonging to the "FrameRunner" collection keeps
 * xUnit from running these tests in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.API;
using Evo.FieldGuide;
using EvoNews;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zalrevia.FieldGuide;
using Object = UnityEngine.Object;
using static SceneParts;

/// <summary>
/// The field-guide menu, built as the menu scene holds it, with PlatformManager and the
/// server stand-in behind it.
/// </summary>
[Collection("FrameRunner")]
public class FieldGuideTests
{
    /// <summary>
    /// Set by every Menu call and read by Shown. Tests that call Menu more than once leave it
    /// pointing at the newest guide.
    /// </summary>
    private static FieldGuideManager _m;

    private static PlatformManager PM => PlatformManager.Instance;

    /// <summary>A new save past the tutorial: the game starts on the menu, logged out.</summary>
    private static void MenuScene(bool offline = false)
    {
        // A new save marked onboarded with tutorial progress 4 makes FirstScene return the menu
        // scene, and the assert below checks that.
        StartTests.NewData().Onboarded = true;
        PM.TutorialProgress = 4;
        // Passing offline as true makes the server refuse requests, so the menu comes up without a
        // connection.
        PlayFabServer.Refuse = offline;
        Assert.Equal(PlatformManager.MENU_SCENE, StartTests.FirstScene());
    }

    private static void Register(string name = "Ann", string email = "ann@mail.org")
    {
        // Every account made here gets the password "secret1". The wrong-password login test
        // relies on that.
        PM.RegisterUser(name, email, "secret1");
        // Polls until the login lands, giving up after a limit of 300 so that a stuck request
        // fails the assert instead of hanging.
        Assert.True(FrameRunner.RunUntil(() => PM.IsLoggedIn, 300));
        FrameRunner.Run(5);
    }

    private static T Page<T>(FieldGuideManager m, string name, bool shown = false) where T : FieldGuidePages
    {
        // PageData is the page's own game object. ChangeMenu and Shown compare against it. Pages
        // start hidden unless shown is true; Menu turns on only the main menu itself.
        T page = Make<T>(name, m);
        page.FieldGuideManager = m;
        page.PageData = page.gameObject;
        page.gameObject.SetActive(shown);
        return page;
    }

    private static List<Sprite> Sprites(string name, int count)
    {
        // Names each sprite as the prefix plus its index, so Sprites("Player", 35) yields Player0
        // to Player34. Asserts such as "Player9", "Two3" and "Outline5" rely on this to tell which
        // list and index were used.
        return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToList();
    }

    private static FieldGuidePlayerDroppable Slot(Component page, int index)
    {
        // Slots are named Slot0, Slot1 and so on under their page and start active so they can
        // take drops.
        FieldGuidePlayerDroppable slot = Make<FieldGuidePlayerDroppable>("Slot" + index, page);
        slot.gameObject.SetActive(true);
        return slot;
    }

    private static T ScrollPage<T>(FieldGuideScroll scroll, string name, int slots) where T : FieldGuideScrollPage
    {
        T page = Make<T>(name, scroll);
        page.Parent = scroll;
        // Pages built with zero slots, such as the local main page and the explore page, get no
        // Slots or SmallPaints list at all.
        if (slots > 0)
        {
            Set(page, "Slots", Enumerable.Range(0, slots).Select(i => Slot(page, i)).ToList());
            Set(page, "SmallPaints", Sprites("Paint", 4));
        }
        page.gameObject.SetActive(true);
        return page;
    }

    /// <summary>The menu scene's field guide, showing its main menu page; its team and quick-play pages hold three slots, its lobby four.</summary>
    internal static FieldGuideManager Menu()
    {
        // Tagging it MainCamera lets Camera.main find it. The resume test reads
        // Camera.main.transform to check where the camera moves.
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        // Stores the manager in _m as well, so Shown compares against this guide.
        FieldGuideManager m = _m = Make<FieldGuideManager>("FieldGuide");
        m.PlayerAvatars = Asset<PlayerAvatarManager>();
        // 35 player sprites and 20 colours of each kind; the avatar test later selects picture 9
        // and colour 4 from these.
        m.PlayerAvatars.PlayerSprites = Sprites("Player", 35);
        m.PlayerAvatars.PrimaryColors = Enumerable.Repeat(Color.white, 20).ToList();
        m.PlayerAvatars.SecondaryColors = Enumerable.Repeat(Color.black, 20).ToList();
        m.SpeciesAvatars = Asset<SpeciesAvatarManager>();
        m.SpeciesAvatars.CarnivoreSprites = Sprites("Species", 26);
        m.SpeciesAvatars.OmnivoreSprites = Sprites("Species", 26);
        // The alert and both pickers start hidden so tests can assert that an action opened them.
        m.AlertPanel.SetActive(false);
        m.PlayerAvatarPicker.SetActive(false);
        m.PlayerColorPicker.SetActive(false);

        m.MainMenu = Page<FieldGuideMainMenu>(m, "MainMenu");
        // The news view gets a Rows container and one row template that holds an announcement
        // template. The news test later finds the filled-in announcements under Rows by their
        // title text.
        EvoNewsView news = m.MainMenu.NewsView = Make<EvoNewsView>("News", m.MainMenu);
        news.Container = Child(news, "Rows");
        news.DefaultItem = Make<EvoNewsLineView>("Row", news);
        EvoNewsAnnouncement announce = Make<EvoNewsAnnouncement>("Announcement", news.DefaultItem);
        announce.Parent = news;
        announce.gameObject.SetActive(true);
        Set(news.DefaultItem, "AnnounceTemplate", announce);
        news.DefaultItem.gameObject.SetActive(true);
        news.gameObject.SetActive(true);
        m.MainMenu.gameObject.SetActive(true);
        m.AccountManagement = Page<FieldGuideAccount>(m, "Account");
        m.AccountRegistration = Page<FieldGuideRegistration>(m, "Registration");
        FieldGuideRegistration r = m.AccountRegistration;
        // Setting an input field's text raises onValueChanged. These listeners copy each value
        // into the registration's fields, so tests can fill the forms just by setting text.
        r.RegisterNameField.onValueChanged.AddListener(v => r.NameRegister = v);
        r.RegisterEmailField.onValueChanged.AddListener(v => r.EmailRegister = v);
        r.RegisterPasswordField.onValueChanged.AddListener(v => r.PasswordRegister = v);
        r.LoginEmailField.onValueChanged.AddListener(v => r.EmailLogin = v);
        r.LoginPasswordField.onValueChanged.AddListener(v => r.PasswordLogin = v);
        m.LinkedAccounts = Page<FieldGuideLinkedAccount>(m, "LinkedAccounts");
        m.DiscoveryManagerment = Page<FieldGuidePages>(m, "Discovery");
        m.FriendsManagement = Page<FieldGuidePages>(m, "Friends");
        m.HelpPage = Page<FieldGuidePages>(m, "Help");
        m.ChatPage = Page<FieldGuidePages>(m, "Chat");
        m.RankingPage = Page<FieldGuidePages>(m, "Ranking");

        // The local scroll gets a main page with no slots and a quick-play page with three. The
        // online scroll gets a three-slot multiplayer page and a four-slot private lobby.
        FieldGuideLocalScroll local = m.LocalScroll = Make<FieldGuideLocalScroll>("LocalScroll", m);
        local.Manager = m;
        local.MainPage = ScrollPage<FieldGuideLocalMainPage>(local, "Main", 0);
        local.QuickplayScreen = ScrollPage<FieldGuideQuickPlay>(local, "QuickPlay", 3);
        local.gameObject.SetActive(true);
        FieldGuideOnlineScroll online = m.OnlineScroll = Make<FieldGuideOnlineScroll>("OnlineScroll", m);
        online.Manager = m;
        online.MultiplayerScreen = ScrollPage<FieldGuideMultiplayer>(online, "Multiplayer", 3);
        online.PrivateLobbyScreen = ScrollPage<FieldGuidePrivateLobby>(online, "Lobby", 4);
        online.gameObject.SetActive(true);

        m.Paywall = Make<PaywallScreen>("Paywall", m);
        m.SpeciesAvatarPicker = Make<FieldGuideSpeciesAvatar>("SpeciesPicker", m);
        m.SpeciesAvatarPicker.Manager = m;
        m.SpeciesAvatarPicker.SpeciesAvatars = m.SpeciesAvatars;
        // The template button sits inside ButtonContainer, where the picker's avatar buttons are
        // later counted.
        m.SpeciesAvatarPicker.TemplateButton = Make<FieldGuideAvatarSelectButton>("Template", m.SpeciesAvatarPicker.ButtonContainer);
        m.SpeciesAvatarPicker.TemplateButton.gameObject.SetActive(true);
        // The root is switched on only after every part is wired. The two frames let the
        // components' start-up code run before a test uses them.
        m.gameObject.SetActive(true);
        FrameRunner.Run(2);
        return m;
    }

    private bool Shown(FieldGuidePages page)
    {
        // An active page is not enough. It must also be the manager's current page, so a page left
        // on after a switch does not count.
        return page.PageData.activeSelf && _m.CurrentFieldGuidePage == page.PageData;
    }

    private static string Term(string term)
    {
        // Looks up the localized text for a term, so asserts match whatever language the
        // localization manager has loaded.
        return I2.Loc.LocalizationManager.GetTermTranslation(term);
    }

    private static void Drop(FieldGuidePlayerDroppable slot, Component dragged)
    {
        // Calls OnDrop directly with pointerDrag set to the dragged object, with no real pointer
        // drag involved.
        slot.OnDrop(new PointerEventData(EventSystem.current) { pointerDrag = dragged.gameObject });
    }

    private static T Dragged<T>() where T : Component
    {
        // A bare RectTransform object holding just the draggable component; tests set its
        // difficulty or personality afterwards.
        return new GameObject("Dragged", typeof(RectTransform)).AddComponent<T>();
    }

    [Fact]
    public void TabsMoveBetweenPagesAndTheStoreTabOpensThePaywall()
    {
        MenuScene();
        FieldGuideManager m = Menu();
        // The tab bar is not part of Menu, so it is built and linked to the manager here.
        FieldGuideTabs tabs = Make<FieldGuideTabs>("Tabs", m);
        tabs.Manager = m;
        tabs.gameObject.SetActive(true);

        Assert.True(tabs.StoreTabButton.gameObject.activeSelf);
        tabs.AccountTab();
        Assert.True(Shown(m.AccountManagement));
        Assert.False(m.MainMenu.PageData.activeSelf);
        tabs.RankingTab();
        Assert.True(Shown(m.RankingPage));
        Assert.False(m.AccountManagement.PageData.activeSelf);
        tabs.ChatTab();
        Assert.True(Shown(m.ChatPage));
        tabs.MainMenuTab();
        Assert.True(Shown(m.MainMenu));
        // The store tab keeps the current page and only switches on the paywall.
        tabs.StoreTab();
        Assert.True(m.Paywall.gameObject.activeSelf);
    }

    [Fact]
    public void MainMenuOfflineShowsTheCountdownAndOpensTheLocalScroll()
    {
        // Offline: the server refuses requests, so the player is never logged in.
        MenuScene(true);
        FieldGuideManager m = Menu();
        FieldGuideMainMenu menu = m.MainMenu;

        Assert.EndsWith("Button_Main_Online-Game_Disabled", menu.OnlineButton.image.sprite.name);
        Assert.False(menu.OnlineButton.interactable);
        Assert.True(menu.MPStatusText.gameObject.activeSelf);
        // The expected text pins the countdown's format at zero minutes and zero seconds.
        Assert.Equal("Next free game in 0 min 0 s", menu.MPStatusText.text);
        Assert.False(menu.PostcardContainer.activeSelf);

        // While offline the online button does nothing: the online scroll receives no ScrollOut
        // trigger.
        menu.OnOnlineGameClick();
        Assert.DoesNotContain("ScrollOut", m.OnlineScroll.ScrollAnimator.Triggers);
        menu.OnLocalGameClick();
        Assert.Contains("ScrollOut", m.LocalScroll.ScrollAnimator.Triggers);
        // Opening a scroll enables the background mask; BackClick in the local-scroll test turns
        // it off again.
        Assert.True(m.LocalScroll.BGMask.enabled);
    }

    [Fact]
    public void MainMenuNewsShowsTheAnnouncementMarksItReadAndOnlineGameOpensTheOnlineScroll()
    {
        MenuScene();
        // The news item is added before Register, so it is on the server when the new login
        // fetches news.
        PlayFabServer.News.Add(new TitleNewsItem { NewsId = "7", Timestamp = DateTime.UtcNow, Title = "Dunes", Body = "A desert biome." });
        Register();
        FieldGuideManager m = Menu();
        FrameRunner.Run(2);

        // Rows are matched by title because the container may hold other announcements besides
        // this one.
        EvoNewsAnnouncement row = m.MainMenu.NewsView.Container.GetComponentsInChildren<EvoNewsAnnouncement>().First(a => a.TitleText.text == "Dunes");
        row.OnSelectClick();
        FrameRunner.Run(1);
        Assert.True(m.AlertPanel.activeSelf);
        // The alert shows the title, a blank line, then the body.
        Assert.Equal("Dunes\n\nA desert biome.", m.AlertText.text);
        // The string news id "7" is recorded in ReadNews as the number 7.
        Assert.Contains(7, PM.ReadNews);

        PlayFabAccount account = PlayFabServer.Find(PM.MyPlayFabID);
        // The countdown is polled from the server's MPTime statistic. Traced: 5400 / 3600 gives 1
        // h, and the 1800 left over gives 30 min, so the text reads "1 h 30 min".
        account.Statistics["MPTime"] = 5400;
        Assert.True(FrameRunner.RunUntil(() => m.MainMenu.MPStatusText.text == "Next free game in 1 h 30 min", 1200));
        // Granting one MPCurrency switches the online button to its free-game sprite once the menu
        // next polls.
        account.Statistics["MPCurrency"] = 1;
        Assert.True(FrameRunner.RunUntil(() => m.MainMenu.OnlineButton.image.sprite.name.EndsWith("Game-Free_Default"), 1200));
        m.MainMenu.OnOnlineGameClick();
        Assert.Contains("ScrollOut", m.OnlineScroll.ScrollAnimator.Triggers);
        Assert.Equal(1f, m.OnlineScroll.MultiplayerScreen.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void OnlineGameAsksToCompleteAnAccountWithoutEmailThenReportsAnOldVersion()
    {
        MenuScene();
        PlayFabServer.TitleData["MinimumVersion"] = "2.0";
        FieldGuideManager m = Menu();
        // Login(true) logs in without registering, so the account has no email.
        PM.Login(true);
        Assert.True(FrameRunner.RunUntil(() => PM.IsLoggedIn, 300));

        // An account without an email is asked to complete itself first. The alert offers a cancel
        // button, and confirming opens the registration page.
        m.MainMenu.OnOnlineGameClick();
        Assert.Equal(Term("Alert_Complete_Account"), m.AlertText.text);
        Assert.True(m.AlertCancelButton.gameObject.activeSelf);
        m.OnAlertConfirm();
        Assert.False(m.AlertPanel.activeSelf);
        Assert.True(Shown(m.AccountRegistration));

        // Once the account is registered, the same click reaches the version check, which fails
        // against the MinimumVersion of "2.0" set above.
        Register();
        m.MainMenu.OnOnlineGameClick();
        Assert.Equal(Term("Alert_Out_Of_Date"), m.AlertText.text);
    }

    [Theory]
    [InlineData(false, "", "ann@mail.org", "secret1", "Error_0000")]
    [InlineData(false, "Ann", "", "secret1", "Error_0001")]
    [InlineData(false, "Ann", "ann.mail.org", "secret1", "Error_0003")]
    [InlineData(false, "Ann", "ann@mail.org", "", "Error_0002")]
    [InlineData(true, null, "", "secret1", "Error_0001")]
    [InlineData(true, null, "ann@mail", "secret1", "Error_0003")]
    [InlineData(true, null, "ann@mail.org", "", "Error_0002")]
    public void RegisterAndLoginShowABadFormsErrorForFiveSecondsAndSendNothing(bool login, string name, string email, string password, string error)
    {
        MenuScene();
        FieldGuideRegistration r = Menu().AccountRegistration;
        r.gameObject.SetActive(true);
        TMP_Text text = login ? r.LoginErrorText : r.RegisterErrorText;
        if (login)
        {
            r.OnSelectLogin();
            r.LoginEmailField.text = email;
            r.LoginPasswordField.text = password;
            r.OnAccountLogin();
        }
        else
        {
            r.RegisterNameField.text = name;
            r.RegisterEmailField.text = email;
            r.RegisterPasswordField.text = password;
            r.OnAccountRegistration();
        }
        Assert.Equal(Term(error), text.text);
        // The error appears at full alpha and has faded to zero after 5.1 s. The last two asserts
        // check that the form check stopped the request from reaching the server.
        Assert.Equal(1f, text.color.a);
        FrameRunner.RunSeconds(5.1f);
        Assert.Equal(0f, text.color.a);
        Assert.Empty(PlayFabServer.Accounts);
        Assert.False(PM.IsLoggedIn);
    }

    [Fact]
    public void RegistrationCopiesTheProfileIntoTheGuideAndOpensTheMainMenu()
    {
        MenuScene();
        FieldGuideManager m = Menu();
        FieldGuideRegistration r = m.AccountRegistration;
        // Switches from whatever page is current to registration, as a tab would.
        m.ChangeMenu(m.CurrentFieldGuidePage, r.PageData);
        r.RegisterNameField.text = "Darwin";
        r.RegisterEmailField.text = "darwin@mail.org";
        r.RegisterPasswordField.text = "finches1";

        r.OnAccountRegistration();
        // The register button stays hidden while the request is in flight and comes back once it
        // is done.
        Assert.False(r.RegisterButton.activeSelf);
        Assert.True(FrameRunner.RunUntil(() => Shown(m.MainMenu), 300));
        Assert.Equal("darwin@mail.org", PlayFabServer.Accounts.Single().Email);
        // Name and password are cleared after success. The email field is not checked here.
        Assert.Equal("", r.RegisterNameField.text);
        Assert.Equal("", r.RegisterPasswordField.text);
        Assert.Equal("Darwin", m.PlayerName.text);
        Assert.Equal("darwin@mail.org", m.AccountManagement.EmailField.text);
        // The header's avatar, name and ranking come from PlatformManager's profile once the new
        // login finishes.
        Assert.Equal(m.PlayerAvatars.GetAvatarSprite(PM.ProfilePicture), m.PlayerAvatar.AvatarImage.sprite);
        Assert.Equal(PM.StatRanking.ToString(), m.PlayerRanking.text);
        Assert.True(r.RegisterButton.activeSelf);
    }

    [Fact]
    public void RegistrationShowsTheServersErrorAndTogglesThePassword()
    {
        MenuScene();
        // Registering and logging out leaves an account on the server, so the wrong password below
        // is checked against a real account.
        Register();
        PM.Logout();
        FrameRunner.Run(5);
        FieldGuideRegistration r = Menu().AccountRegistration;
        r.gameObject.SetActive(true);

        r.OnSelectLogin();
        r.LoginEmailField.text = "ann@mail.org";
        r.LoginPasswordField.text = "wrong-one";
        r.OnAccountLogin();
        FrameRunner.Run(5);
        Assert.True(PM.HasPlayFabError);
        // Server errors are shown as PlatformManager's own message rather than a localized term,
        // and the login button comes back.
        Assert.Equal(PM.PlayFabErrorMessage, r.LoginErrorText.text);
        Assert.True(r.LoginButton.activeSelf);

        // Each call flips the password field between Standard and Password, together with its eye
        // sprite.
        r.OnLoginPasswordVisible();
        Assert.Equal(TMP_InputField.ContentType.Standard, r.LoginPasswordField.contentType);
        Assert.Equal(r.PasswordVisible, r.LoginPasswordButton.sprite);
        r.OnLoginPasswordVisible();
        Assert.Equal(TMP_InputField.ContentType.Password, r.LoginPasswordField.contentType);
    }

    [Fact]
    public void ForgotPasswordSendsTheRecoveryEmailAndConfirmsIt()
    {
        MenuScene();
        Register();
        FieldGuideManager m = Menu();

        m.AccountRegistration.OnForgotPassword();
        Assert.True(m.AlertEmailField.gameObject.activeSelf);
        // A malformed address leaves the alert open and sends nothing. Only the valid address
        // below reaches RecoveryEmails, which must then hold exactly one entry.
        m.AlertEmailField.text = "not an email";
        m.OnAlertConfirm();
        Assert.True(m.AlertPanel.activeSelf);
        m.AlertEmailField.text = "ann@mail.org";
        m.OnAlertConfirm();
        Assert.True(FrameRunner.RunUntil(() => m.AlertPanel.activeSelf, 100));
        Assert.Equal(new[] { "ann@mail.org" }, PlayFabServer.RecoveryEmails);
        Assert.Equal(Term("Password_Sent"), m.AlertText.text);
    }

    [Fact]
    public void AccountPageShowsAndUpdatesTheAccount()
    {
        MenuScene();
        Register();
        FieldGuideManager m = Menu();
        FieldGuideAccount a = m.AccountManagement;
        m.ChangeMenu(m.CurrentFieldGuidePage, a.PageData);

        Assert.Equal("PlayFabID: " + PM.MyPlayFabID, a.PlayFabID.text);
        Assert.Equal("Ann", a.DisplayNameField.text);
        Assert.False(a.CompleteFrame.activeSelf);
        // Both updates go to the server. After ten frames the stored account and the header name
        // show the new values.
        a.OnUpdateDisplayName("Wallace");
        a.OnUpdateEmail("wallace@mail.org");
        FrameRunner.Run(10);
        PlayFabAccount account = PlayFabServer.Find(PM.MyPlayFabID);
        Assert.Equal("Wallace", account.DisplayName);
        Assert.Equal("wallace@mail.org", account.ContactEmail);
        Assert.Equal("Wallace", m.PlayerName.text);
        // Adding Bob straight to the server makes "Bob" a taken name. The rename is refused, and
        // the field goes back to the last saved name with an error.
        PlayFabServer.Accounts.Add(new PlayFabAccount { PlayFabId = "BOB", DisplayName = "Bob" });
        a.OnUpdateDisplayName("Bob");
        FrameRunner.Run(10);
        Assert.Equal(("Wallace", "Name not available"), (a.DisplayNameField.text, a.UserInfoError.text));
        // An address without @ is refused the same way and the field goes back to the saved email.
        a.OnUpdateEmail("wallace.mail.org");
        FrameRunner.Run(10);
        Assert.Equal(("wallace@mail.org", "Invalid email address"), (a.EmailField.text, a.UserInfoError.text));

        // Each click flips a PlatformManager setting. The asserts fix the values reached after one
        // click each from a new save.
        a.OnAutoUpdateAvatarClick();
        a.OnGoldenSpeciesClick();
        Assert.False(PM.AutoUpdateAvatar);
        Assert.True(PM.GoldenSpeciesSkin);

        a.OnResetPasswordClick();
        Assert.True(FrameRunner.RunUntil(() => m.AlertPanel.activeSelf, 100));
        Assert.Equal(Term("Password_Sent"), m.AlertText.text);
        a.OnSpeciesAvatarClick();
        a.OnPlayerAvatarClick();
        a.OnPlayerColorClick();
        Assert.True(m.SpeciesAvatarPicker.gameObject.activeSelf && m.PlayerAvatarPicker.activeSelf && m.PlayerColorPicker.activeSelf);
        // Choosing an avatar or colour saves it, refreshes the header sprite (Player9 from the
        // Sprites naming) and closes its picker.
        m.OnPlayerAvatarSelect(9);
        m.OnPlayerColorSelect(4);
        Assert.Equal((9, 4), (PM.ProfilePicture, PM.ProfileColor));
        Assert.Equal("Player9", m.PlayerAvatar.AvatarImage.sprite.name);
        Assert.False(m.PlayerAvatarPicker.activeSelf || m.PlayerColorPicker.activeSelf);
        a.OnLinkAccountClick();
        Assert.True(Shown(m.LinkedAccounts));
        // Returns to the account page first, because the link button left it for the
        // linked-accounts page.
        m.ChangeMenu(m.CurrentFieldGuidePage, a.PageData);
        a.OnLogoutClick();
        Assert.True(Shown(m.AccountRegistration));
    }

    [Fact]
    public void LinkedAccountsPageLinksAndUnlinksThisDevice()
    {
        MenuScene();
        Register();
        FieldGuideManager m = Menu();
        FieldGuideLinkedAccount page = m.LinkedAccounts;
        page.gameObject.SetActive(true);
        FrameRunner.Run(1);
        // The link button shows only while this device is not linked.
        Assert.Equal(!PM.IsLinked, page.LinkThis.gameObject.activeSelf);

        // If the device is already linked, it is unlinked first so that the linking path below
        // always runs.
        if (PM.IsLinked)
        {
            page.OnUnlinkThis();
            Assert.True(FrameRunner.RunUntil(() => page.LinkThis.gameObject.activeSelf, 100));
        }
        page.OnLinkThis();
        Assert.True(FrameRunner.RunUntil(() => page.ThisBackground.gameObject.activeSelf, 100));
        Assert.True(PM.IsLinked);
        Assert.False(page.LinkThis.gameObject.activeSelf);
        page.OnBack();
        Assert.True(Shown(m.AccountManagement));
    }

    [Fact]
    public void SpeciesPickerSavesTheChosenAvatarAndPages()
    {
        MenuScene();
        // Avatar 3 is unlocked before the picker is built, so only its buttons should be usable.
        PM.UnlockAvatar(3);
        FieldGuideManager m = Menu();
        FieldGuideSpeciesAvatar picker = m.SpeciesAvatarPicker;
        SpeciesAvatarManager art = m.SpeciesAvatars;
        (art.OmnivoreVariantOneSprites, art.OmnivoreVariantTwoSprites, art.OmnivoreVariantThreeSprites, art.OutlineSprites) = (Sprites("One", 26), Sprites("Two", 26), Sprites("Three", 26), Sprites("Outline", 26));
        m.SetSpeciesAvatarEnabled(true);
        FrameRunner.Run(1);

        List<FieldGuideAvatarSelectButton> buttons = picker.ButtonContainer.GetComponentsInChildren<FieldGuideAvatarSelectButton>().ToList();
        // One button for each of 24 avatar indices times 4 colour indices.
        Assert.Equal(24 * 4, buttons.Count);
        Assert.True(buttons.Single(b => b.AvatarIndex == 3 && b.AvatarColorIndex == 2).AvatarButton.interactable);
        // A locked avatar shows its outline sprite. Clicking it leaves SelectedAvatar at 0.
        Assert.False(buttons.First(b => b.AvatarIndex == 5).AvatarButton.interactable);
        Assert.Equal("Outline5", buttons.First(b => b.AvatarIndex == 5).AvatarImage.sprite.name);
        buttons.First(b => b.AvatarIndex == 5).OnAvatarClick();
        Assert.Equal(0, PM.SelectedAvatar);

        buttons.Single(b => b.AvatarIndex == 3 && b.AvatarColorIndex == 2).OnAvatarClick();
        Assert.Equal((3, 2), (PM.SelectedAvatar, PM.SelectedAvatarColor));
        // Colour index 2 draws from the OmnivoreVariantTwoSprites list. At avatar index 3 that is
        // the sprite "Two3". Choosing closes the picker.
        Assert.Equal("Two3", m.SpeciesAvatar.sprite.name);
        Assert.False(picker.gameObject.activeSelf);

        m.SetSpeciesAvatarEnabled(true);
        picker.OnRightClick();
        FrameRunner.RunSeconds(0.6f);
        // Each page moves the container 680 units left, and 0.6 s lets the slide finish. One right
        // click from the first page lands on -680.
        Assert.Equal(-680f, picker.ButtonContainer.anchoredPosition.x);
        picker.OnLeftClick();
        // From page 1, the first left click goes to page 0 and the second wraps to page 7, so the
        // container ends at -680 × 7 = -4760.
        picker.OnLeftClick();
        FrameRunner.RunSeconds(0.6f);
        Assert.Equal(-680f * 7, picker.ButtonContainer.anchoredPosition.x);
    }

    [Fact]
    public void LocalScrollSwapsPagesAndResumesOrStartsGames()
    {
        MenuScene();
        FieldGuideManager m = Menu();
        FieldGuideLocalScroll scroll = m.LocalScroll;
        m.OpenLocalScroll();
        scroll.OpenQuickplay();
        // The main page turns invisible as soon as quick play opens. After 0.6 s the fade has
        // finished: quick play is at full alpha and takes input, and the main page is at zero.
        Assert.False(scroll.MainPage.Visible);
        FrameRunner.RunSeconds(0.6f);
        CanvasGroup quick = scroll.QuickplayScreen.GetComponent<CanvasGroup>();
        Assert.Equal(1f, quick.alpha);
        Assert.True(quick.interactable && quick.blocksRaycasts);
        Assert.Equal(0f, scroll.MainPage.GetComponent<CanvasGroup>().alpha);
        scroll.OpenMain();
        scroll.BackClick();
        Assert.Contains("ScrollIn", scroll.ScrollAnimator.Triggers);
        Assert.False(scroll.BGMask.enabled);

        // A non-empty saved game makes quick play offer to resume instead of starting a new game.
        PM.SavedGame = "saved";
        scroll.MainPage.OnQuickplayClick();
        Assert.Equal(Term("Alert_Resume_Single"), m.AlertText.text);
        m.OnAlertConfirm();
        Assert.True(PM.ReloadSavedGame);
        // Confirming the resume moves the camera to a fixed point within 0.5 s and then loads the
        // loading scene.
        Transform camera = Camera.main.transform;
        FrameRunner.RunSeconds(0.5f);
        Assert.Equal(new Vector3(-500f, -240f, -750f), camera.position);
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.LOADING_SCENE, 600));
    }

    [Fact]
    public void CampaignAndTutorialButtonsLoadTheirScenes()
    {
        MenuScene();
        FieldGuideManager m = Menu();
        m.LocalScroll.MainPage.OnCampaignClick();
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.CAMPAIGN_SCENE, 600));

        // Menu is rebuilt for each part so that each starts from a new guide.
        m = Menu();
        FieldGuideSinglePlayerExplore explore = ScrollPage<FieldGuideSinglePlayerExplore>(m.LocalScroll, "Explore", 0);
        // A tutorial click chooses that tutorial's sequence at part 0 and loads the loading scene.
        explore.OnTutorialClick(2);
        Assert.Equal((EvoSequence.SequenceType.Tutorial, 2, 0), (PM.SelectedSequenceType, PM.SelectedSequenceIndex, PM.SelectedSequencePart));
        Assert.True(FrameRunner.RunUntil(() => SceneManager.GetActiveScene().buildIndex == PlatformManager.LOADING_SCENE, 600));

        m = Menu();
        // A non-empty saved sequence makes the campaign button ask to resume. Confirming sets
        // ReloadSavedSequence.
        PM.SavedSequence = "saved";
        m.LocalScroll.MainPage.OnCampaignClick();
        Assert.Equal(Term("Alert_Resume_Sequence"), m.AlertText.text);
        m.OnAlertConfirm();
        Assert.True(PM.ReloadSavedSequence);
    }

    [Fact]
    public void LobbySlotsTakeDroppedAIAndFriends()
    {
        MenuScene();
        FieldGuideManager m = Menu();
        List<FieldGuidePlayerDroppable> slots = m.LocalScroll.QuickplayScreen.Slots;
        FieldGuideAIDraggable ai = Dragged<FieldGuideAIDraggable>();
        ai.Difficulty = AIDifficulty.Advanced;

        // Dropped on slot 1, the AI goes into slot 0, the first free slot. It is named after its
        // personality (Balanced by default here) and labelled with its difficulty term.
        Drop(slots[1], ai);
        Assert.Equal(1, PM.AICount);
        Assert.True(slots[0].PlayerName.gameObject.activeSelf);
        Assert.Equal(Term("AI_Name_Balanced"), slots[0].PlayerName.text);
        Assert.Equal("AI_Advanced", slots[0].PlayerTypeText.Term);
        // Dropping onto a filled slot changes that AI's difficulty and adds no second AI.
        ai.Difficulty = AIDifficulty.Expert;
        Drop(slots[0], ai);
        Assert.Equal(AIDifficulty.Expert, PM.GetAIDifficulty(0));
        // The aggressive personality is still locked, so this drop is refused and the count stays
        // at 1. It is unlocked just after, for the team drop below.
        ai.Personality = AIPersonality.Aggressive;
        Drop(slots[1], ai);
        Assert.Equal(1, PM.AICount);
        PM.UnlockPersonality(AIPersonality.Aggressive);
        slots[0].OnRemovePlayer();
        Assert.Equal(0, PM.AICount);
        Assert.False(slots[0].PlayerName.gameObject.activeSelf);

        List<FieldGuidePlayerDroppable> team = m.OnlineScroll.MultiplayerScreen.Slots;
        // Ann's account is made and logged out, then Bob logs in and adds Ann, so Bob's friend
        // list holds exactly Ann.
        Register();
        string ann = PM.MyPlayFabID;
        PM.Logout();
        Register("Bob", "bob@mail.org");
        PM.AddFriend(ann);
        Assert.True(FrameRunner.RunUntil(() => PM.Friends.Count == 1, 100));
        FieldGuideFriendDraggable friend = Dragged<FieldGuideFriendDraggable>();
        // A friend dropped on the last slot also fills the first free slot, slot 0. Dropping the
        // same draggable again leaves slot 1 empty.
        Drop(team[2], friend);
        Drop(team[1], friend);
        Assert.Equal("Ann", team[0].PlayerName.text);
        Assert.Equal(ann, team[0].FriendID);
        Assert.False(team[1].IsActive);
        // With the personality now unlocked, the aggressive AI fills slot 1 under its personality
        // name.
        Drop(team[1], ai);
        Assert.Equal(Term("AI_Name_Aggressive"), team[1].PlayerName.text);
        team[0].OnRemovePlayer();
        Assert.False(team[0].IsActive);
    }

    [Fact]
    public void SettingsSaveTheirValuesAndQuitAfterConfirmation()
    {
        MenuScene();
        // Settings are built alone, outside Menu. Each control's change event is routed to its
        // handler, so setting a value below runs the same code as the UI.
        FieldGuideSettings s = Make<FieldGuideSettings>("Settings");
        s.gameObject.AddComponent<Animator>();
        s.MusicSlider.onValueChanged.AddListener(s.OnMusicChange);
        s.SFXSlider.onValueChanged.AddListener(s.OnSFXChange);
        s.SpeedDropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("1x"), new Dropdown.OptionData("1.5x") };
        s.SpeedDropdown.onValueChanged.AddListener(s.OnSpeedChange);
        s.QualityDropdown.onValueChanged.AddListener(s.OnQualityChange);
        s.gameObject.SetActive(true);
        SettingsButton button = Make<SettingsButton>("SettingsButton");
        button.SettingsMenu = s;
        button.gameObject.SetActive(true);
        FrameRunner.Run(1);

        // The quality dropdown is filled with three options during the first frame.
        Assert.Equal(3, s.QualityDropdown.options.Count);
        button.OnSettingsClick();
        Assert.True(s.IsSettingsOpen && s.ScreenBlocker.gameObject.activeSelf);
        Assert.Contains("SettingsMenuUp", s.GetComponent<Animator>().Triggers);
        s.OnMenuOpenFinished();
        // The minimum-music button sets volume 0, which shows in the mixer as -80 for VolumeBGM.
        // Speed index 1 selects the "1.5x" option, giving AnimationSpeed 1.5. Zoom choice 2 maps
        // to AutoZoomProfiles.Off.
        s.OnMusicMinClick();
        s.OnSFXChange(0.5f);
        s.SpeedDropdown.value = 1;
        s.QualityDropdown.value = 1;
        s.OnZoomChange(2);
        Assert.Equal((0f, 0.5f, 1.5f), (PM.MusicVolume, PM.SFXVolume, PM.AnimationSpeed));
        s.MasterMixer.GetFloat("VolumeBGM", out float music);
        Assert.Equal(-80f, music);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(Evo.AutoZoomProfiles.Off, PM.AutoZoom);

        s.OnAdvancedClick();
        Assert.True(s.AdvancedTransform.gameObject.activeSelf && !s.MainTransform.gameObject.activeSelf);
        s.OnFeedbackClick();
        Assert.True(s.Feedback.IsOpen);
        // A second click on the settings button closes the menu and hides the screen blocker.
        button.OnSettingsClick();
        Assert.False(s.ScreenBlocker.gameObject.activeSelf);
        // Quitting needs the confirmation step: the leave message takes the quit term, and only
        // OnLeaveConfirm makes the application quit.
        s.OnQuitClick();
        Assert.Equal("Leave_Quit_Confirm", s.LeaveMessage.Term);
        s.OnLeaveConfirm();
        FrameRunner.RunUntil(() => Application.HasQuit, 100);
        Assert.True(Application.HasQuit);

    }

    [Fact]
    public void TabAndShiftTabMoveTheSelection()
    {
        // Needs no menu scene, only a new event system and the tab behaviour.
        FrameRunner.Reset();
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Tabs").AddComponent<UITabBehavior>();
        InputField[] fields = Enumerable.Range(0, 3).Select(i => new GameObject("Field" + i).AddComponent<InputField>()).ToArray();
        // The fields are stacked 50 units apart going down (y = 0, -50, -100), so Tab goes down
        // the stack and Shift+Tab goes up.
        Array.ForEach(fields, f => f.transform.position = new Vector3(0f, -50f * Array.IndexOf(fields, f), 0f));
        EventSystem.current.SetSelectedGameObject(fields[0].gameObject);
        FrameRunner.Run(1);

        Input.SetKey(KeyCode.Tab, true);
        FrameRunner.Run(1);
        Assert.Equal(fields[1].gameObject, EventSystem.current.currentSelectedGameObject);
        // Tab is released between presses so that each press counts as a new key-down.
        Input.SetKey(KeyCode.Tab, false);
        FrameRunner.Run(1);
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.Tab, true);
        FrameRunner.Run(1);
        Assert.Equal(fields[0].gameObject, EventSystem.current.currentSelectedGameObject);
        Input.SetKey(KeyCode.Tab, false);
        FrameRunner.Run(1);
        // Shift is still held, so this press moves backwards again from the first field and wraps
        // round to the last one.
        Input.SetKey(KeyCode.Tab, true);
        FrameRunner.Run(1);
        Assert.Equal(fields[2].gameObject, EventSystem.current.currentSelectedGameObject);
    }
}
