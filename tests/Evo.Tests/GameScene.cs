/*
 * Builds the game scene for tests and plays it. Start makes a fresh save, hooks OnSceneLoaded and
 * steps frames until the controller exists and the game is initialized. On the game scene's load,
 * OnSceneLoaded makes the camera and an inactive PlaySpace root, and Wire fills the controller's
 * fields. Wire, Make, Part and Many call one another, so parts of the game's own types are wired
 * in turn and a whole tree of child objects grows. PlayUntil then drives the local player's turns
 * through the controller and UI that Start left in the static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.API;
using Evo;
using Evo.PlaySpace;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene as the host holds it: on the game scene's load it makes the camera and the
/// PlaySpaceController with its public fields (PlaySpaceUI and its parts, the table) wired as a
/// scene wires them, each part an object of its own under its owner.
/// </summary>
internal static class GameScene
{
    /// <summary>
    /// Set by OnSceneLoaded; Start clears it first so RunUntil waits for this load's controller,
    /// not one left from an earlier run.
    /// </summary>
    internal static PlaySpaceController Controller;
    internal static EvoApi Api => EvoManager.Instance.EvoAPI;
    internal static PlaySpaceUI UI => Controller.UIController;

    /// <summary>
    /// Only components from this assembly are wired in turn and looked up among owners; engine and
    /// library components are added bare.
    /// </summary>
    private static readonly Assembly Game = typeof(PlaySpaceController).Assembly;

    /// <summary>
    /// A new save with two AIs in its roster (setup may change the save), then LoadPlaySpace and
    /// frames until the game is initialized.
    /// </summary>
    internal static PlatformManager Start(Action<PlatformManager> setup = null)
    {
        PlatformManager pm = StartTests.NewData();
        StartTests.FirstScene();
        // Set before setup runs, so a test's setup can override any of them.
        pm.TutorialProgress = 12;
        pm.Onboarded = true;
        pm.SelectedSequenceType = EvoSequence.SequenceType.None;
        pm.AddAI(AIDifficulty.Intermediate, AIPersonality.Aggressive);
        pm.AddAI(AIDifficulty.Beginner, AIPersonality.Balanced);
        setup?.Invoke(pm);
        Controller = null;
        // Subscribed before LoadPlaySpace so the handler is in place when the game scene's load is
        // reported.
        SceneManager.sceneLoaded += OnSceneLoaded;
        pm.LoadPlaySpace();
        // 3000 frames at the default step of 1/30 s is 100 seconds of game time; the assert fails
        // the test if either condition never holds.
        Assert.True(FrameRunner.RunUntil(() => Controller && EvoManager.Instance.IsGameInitialized, 3000));
        return pm;
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Loads of any other scene pass through untouched.
        if (scene.buildIndex == PlatformManager.GAME_SCENE)
        {
            GameObject eye = new GameObject("Main Camera", typeof(Camera));
            eye.tag = "MainCamera";
            eye.transform.position = new Vector3(0f, 20f, -12f);
            eye.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
            GameObject root = new GameObject("PlaySpace");
            // FrameRunner starts only behaviours on objects active in the hierarchy, so nothing
            // under the root starts while its fields are still being filled.
            root.SetActive(false);
            Controller = root.AddComponent<PlaySpaceController>();
            Wire(Controller, root.transform);
            // The badge is the pools' template, kept inactive so it never runs itself; its
            // animator, view and gem are children made here by hand.
            GameObject badge = new GameObject("Badge", typeof(PSSpecies));
            badge.SetActive(false);
            SpeciesAnimator animator = Part<SpeciesAnimator>(badge.transform, "Animator");
            animator.CarnivoreAnimator = Part<CarnivoreAnimator>(animator.transform, "Carnivore");
            Part<SpeciesView>(badge.transform, "View");
            Part<BodySizeSelectable>(badge.transform, "Gem");
            // The arrow turns toward its target, so its head and marker stand apart from it; a dash is a prefab.
            EvoArrow arrow = Controller.FoodCardArrow;
            // With false, head and marker keep their local position, rotation and scale under the
            // root.
            arrow.arrowHead.SetParent(root.transform, false);
            arrow.targetMarker.SetParent(root.transform, false);
            arrow.arrowHead.gameObject.AddComponent<MeshRenderer>();
            arrow.targetMarker.gameObject.AddComponent<MeshRenderer>();
            arrow.dashPrefab = new GameObject("Dash", typeof(MeshRenderer), typeof(ArrowDash)).transform;
            arrow.dashPrefab.gameObject.SetActive(false);
            // Every container's pool gets the same template object.
            foreach (BadgeContainer container in Controller.BadgeContainers)
            {
                container.BadgePool.BadgePrefab = badge;
            }
            // These replace the separate children Wire made, putting each Localize on the text's
            // own object.
            UI.StatusBarLocalization = UI.StatusBarText.gameObject.AddComponent<I2.Loc.Localize>();
            UI.ToolTip.Localize = UI.ToolTip.Text.gameObject.AddComponent<I2.Loc.Localize>();
            UI.InviteDialog.gameObject.SetActive(false);
            UI.DisconnectAlert.SetActive(false);
            UI.DisconnectText.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            EndGameParts(UI);
            UI.PlaySpaceSettingsButton.IsPlaySpace = true;
            UI.PlaySpaceSettingsButton.SettingsMenu.gameObject.AddComponent<Animator>();
            // From here the next Step can start the whole wired tree.
            root.SetActive(true);
        }
    }

    /// <summary>
    /// What the end-game menu holds beyond its fields: the nameplate template (an asset, so under an
    /// inactive holder) with the children the tally reads, the rank cards' four slots, the discovery
    /// rows' highlights; the panels that open later start closed.
    /// </summary>
    private static void EndGameParts(PlaySpaceUI ui)
    {
        EndGamePipTally tally = ui.EndGamePipTally;
        EndGameDiscoveriesTab tab = tally.DiscoveriesTab;
        // Templates under this inactive holder do not start; only copies made from them would.
        Transform assets = Part<Transform>(tally.transform, "Assets");
        assets.gameObject.SetActive(false);
        RectTransform plate = Part<RectTransform>(assets, "Nameplate");
        Part<Image>(plate, "Background");
        Part<Image>(plate, "Frame");
        Part<Text>(plate, "Name");
        Part<ColorAvatar>(Part<RectTransform>(plate, "Avatar"), "ColorAvatar");
        Image rank = Part<Image>(plate, "Rank");
        rank.enabled = false;
        rank.gameObject.AddComponent<ForfeitToolTip>();
        Part<Image>(Part<Image>(plate, "Pipstack").transform, "TransferPip");
        // Each total column gets its own child named Total.
        foreach (string total in new[] { "Traits", "Population", "Meat", "Plant", "Equals", "Score" })
        {
            Part<Text>(Part<RectTransform>(plate, total), "Total");
        }
        tally.EndGameNameTemplatePrefab = plate.gameObject;
        tab.DiscoveryGainPrefab = Part<Image>(assets, "Gain").rectTransform;
        tab.DiscoveryLostPrefab = Part<Image>(assets, "Lost").rectTransform;
        tab.IndexCardsSprites.Add(new Sprite { name = "IndexCard24" });
        // Four slots per rank card, named Slot0 to Slot3 under each card.
        tab.CurrentRankDiscovery = Enumerable.Range(0, 4).Select(i => Part<RectTransform>(tab.CurrentIndexCard, "Slot" + i)).ToList();
        tab.NextRankDiscovery = Enumerable.Range(0, 4).Select(i => Part<RectTransform>(tab.NextIndexCard, "Slot" + i)).ToList();
        tab.WinToHumanDiscovery = Enumerable.Range(0, 3).Select(i => Part<RectTransform>(tab.transform, "BeatAHuman" + i)).ToList();
        tab.LoseToHumanDiscovery = Enumerable.Range(0, 3).Select(i => Part<RectTransform>(tab.transform, "LoseToAHuman" + i)).ToList();
        foreach (RectTransform row in tab.WinToHumanDiscovery.Concat(tab.LoseToHumanDiscovery).Append(tab.OverallWinDiscovery).Append(tab.MultiplayerADayDiscovery).Append(tab.WinStreakDiscovery))
        {
            Part<Image>(row, "Highlight").gameObject.SetActive(false);
        }
        foreach (Component closed in new Component[] { tally.Menu, tally.FireworksSystem, tab.GuidePopUpBox, ui.CreatureCreatorUI, ui.CreatureCreatorUI.LeftArrow, ui.CreatureCreatorUI.RightArrow, ui.RankingInfoUI })
        {
            closed.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the local player's turns as the player would until done: a food card put on the
    /// discard area and confirmed, every other turn confirmed.
    /// </summary>
    internal static bool PlayUntil(Func<bool> done)
    {
        // done is checked before each step. On the local player's turn, a food-card phase first
        // clicks card 0, then the action is confirmed. The cap of 100000 frames keeps a stuck game
        // from looping forever.
        return FrameRunner.RunUntil(() =>
        {
            if (done())
            {
                return true;
            }
            if (Api.CanTakeTurn(Api.GetLocalPlayer()))
            {
                if (Api.ActivePhase == Phase.FOOD_CARD)
                {
                    Controller.GetLocalPlayerCardContainer().OnCardClick(0);
                }
                UI.OnConfirmPlayerAction();
            }
            return false;
        }, 100000);
    }

    internal static void PlayToEnd()
    {
        // The test fails if GAME_END is not reached within PlayUntil's frame cap.
        Assert.True(PlayUntil(() => Api.ActivePhase == Phase.GAME_END));
    }

    internal static T Part<T>(Transform parent, string name) where T : Component
    {
        return (T)Part(typeof(T), parent, name);
    }

    private static Component Part(Type t, Transform parent, string name)
    {
        // Every part gets a RectTransform so UI code finds one on it.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        // The Image is added first so that Selectable.image, left unwired, finds it on the part's
        // own object.
        if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(t))
        {
            go.AddComponent<Image>();
        }
        // The lookup comes first so asking for Transform or RectTransform returns the existing
        // RectTransform instead of adding a second one.
        Component part = go.GetComponent(t) ?? go.AddComponent(t);
        // Wiring a game component calls Make for its fields, which can call Part again, so nested
        // parts are built depth first.
        if (t.Assembly == Game)
        {
            Wire(part, go.transform);
        }
        return part;
    }

    /// <summary>
    /// Gives every empty public or serialized field of the game's own object its part; a field of
    /// an owner's type gets that owner.
    /// </summary>
    internal static void Wire(object target, Transform parent)
    {
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            object value = f.GetValue(target);
            // A field is filled only if it is public or marked SerializeField, and it is null, a
            // destroyed engine object, or an empty list. Arrays also count as IList, but an empty
            // array is left as it is; only a null one is filled.
            if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && (value == null || value is UnityEngine.Object o && !o || value is IList l && l.Count == 0 && !f.FieldType.IsArray))
            {
                value = Make(f.FieldType, f.Name, parent);
                // Make returns null for types it does not handle, so such fields keep their value.
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }
    }

    private static object Make(Type t, string name, Transform parent)
    {
        // A field typed CommonSettings gets a PlaySpaceSettings in its place.
        t = t == typeof(CommonSettings) ? typeof(PlaySpaceSettings) : t;
        if (t == typeof(GameObject))
        {
            return Part(typeof(Transform), parent, name).gameObject;
        }
        if (typeof(Component).IsAssignableFrom(t))
        {
            // Walks up through the owners, stopping past the scene root, so a part's field typed
            // as its controller gets the controller on the root rather than a new copy.
            for (Transform owner = parent; t.Assembly == Game && owner; owner = owner.parent)
            {
                if (owner.GetComponent(t) is Component found)
                {
                    return found;
                }
            }
            // An abstract component type cannot be added, so the field stays empty.
            return t.IsAbstract ? null : Part(t, parent, name);
        }
        if (t == typeof(Sprite) || t == typeof(Texture2D))
        {
            return t == typeof(Sprite) ? new Sprite { name = name } : new Texture2D(1024, 64);
        }
        // ScriptableObjects and plain serializable game classes with a parameterless constructor
        // are built as assets. Their List<Sprite> and List<Color> fields get 1001 entries each,
        // then the rest are wired and OnAfterDeserialize runs, as for a loaded asset.
        if (typeof(ScriptableObject).IsAssignableFrom(t) || t.IsClass && t.Assembly == Game && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
        {
            // An asset's art lists hold an entry for every rank.
            object asset = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(List<Sprite>) || f.FieldType == typeof(List<Color>)))
            {
                f.SetValue(asset, Many(f.FieldType, f.Name, parent, 1001));
            }
            Wire(asset, parent);
            (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return asset;
        }
        // Other engine objects and generic lists are made empty.
        if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(t, true);
        }
        bool art = t.GetElementType() == typeof(Sprite) || t.GetElementType() == typeof(Texture2D);
        // A Vector3 array or an array of engine objects gets 5 items, or 14 when it holds sprites
        // or textures; any other type yields null.
        return t == typeof(Vector3[]) || t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) ? Many(t, name, parent, art ? 14 : 5) : null;
    }

    /// <summary>An array or list of parts, art, white colours, or positions in a row.</summary>
    private static IList Many(Type t, string name, Transform parent, int count)
    {
        Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        // Arrays are made at full length and filled by index; lists start empty and are appended
        // to.
        IList items = t.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(t);
        for (int i = 0; i < count; i++)
        {
            // Positions lie in a row along x, so five of them are (0,0,0) to (4,0,0). Other items
            // come from Make, named after the field plus their index, such as Icons0.
            object item = element == typeof(Color) ? Color.white : element == typeof(Vector3) ? Vector3.right * i : Make(element, name + i, parent);
            if (t.IsArray)
            {
                items[i] = item;
            }
            else
            {
                items.Add(item);
            }
        }
        return items;
    }
}
