using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Core.API;
using Evo;
using Evo.PlaySpace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game scene as the host holds it: on the game scene's load it makes the camera and the
/// PlaySpaceController with its public fields (PlaySpaceUI and its parts, the table) wired as a
/// scene wires them, each part an object of its own under its owner.
/// </summary>
internal static class GameScene
{
    internal static PlaySpaceController Controller;
    internal static EvoApi Api => EvoManager.Instance.EvoAPI;
    internal static PlaySpaceUI UI => Controller.UIController;

    private static readonly Assembly Game = typeof(PlaySpaceController).Assembly;

    /// <summary>
    /// A new save with two AIs in its roster (setup may change the save), then LoadPlaySpace and
    /// frames until the game is initialized.
    /// </summary>
    internal static PlatformManager Start(Action<PlatformManager> setup = null)
    {
        PlatformManager pm = StartTests.NewData();
        StartTests.FirstScene();
        pm.TutorialProgress = 12;
        pm.Onboarded = true;
        pm.SelectedSequenceType = EvoSequence.SequenceType.None;
        pm.AddAI(AIDifficulty.Intermediate, AIPersonality.Aggressive);
        pm.AddAI(AIDifficulty.Beginner, AIPersonality.Balanced);
        setup?.Invoke(pm);
        Controller = null;
        SceneManager.sceneLoaded += OnSceneLoaded;
        pm.LoadPlaySpace();
        Assert.True(FrameRunner.RunUntil(() => Controller && EvoManager.Instance.IsGameInitialized, 3000));
        return pm;
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == PlatformManager.LOADING_SCENE)
        {
            new GameObject("Loading").AddComponent<LoadingScreen>();
        }
        else if (scene.buildIndex == PlatformManager.GAME_SCENE)
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GameObject root = new GameObject("PlaySpace");
            root.SetActive(false);
            Controller = root.AddComponent<PlaySpaceController>();
            Wire(Controller, root.transform);
            GameObject badge = new GameObject("Badge", typeof(PSSpecies));
            badge.SetActive(false);
            SpeciesAnimator animator = Part<SpeciesAnimator>(badge.transform, "Animator");
            animator.CarnivoreAnimator = Part<CarnivoreAnimator>(animator.transform, "Carnivore");
            Part<SpeciesView>(badge.transform, "View");
            Part<BodySizeSelectable>(badge.transform, "Gem");
            foreach (Transform mesh in new[] { Controller.FoodCardArrow.arrowHead, Controller.FoodCardArrow.targetMarker, Controller.FoodCardArrow.dashPrefab })
            {
                mesh.gameObject.AddComponent<MeshRenderer>();
            }
            foreach (BadgeContainer container in Controller.BadgeContainers)
            {
                container.BadgePool.BadgePrefab = badge;
            }
            UI.StatusBarLocalization = UI.StatusBarText.gameObject.AddComponent<I2.Loc.Localize>();
            UI.ToolTip.Localize = UI.ToolTip.Text.gameObject.AddComponent<I2.Loc.Localize>();
            UI.InviteDialog.gameObject.SetActive(false);
            UI.DisconnectAlert.SetActive(false);
            root.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the local player's turns as the player would until done: a food card put on the
    /// discard area and confirmed, every other turn confirmed.
    /// </summary>
    internal static bool PlayUntil(Func<bool> done)
    {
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
        Assert.True(PlayUntil(() => Api.ActivePhase == Phase.GAME_END));
    }

    internal static T Part<T>(Transform parent, string name) where T : Component
    {
        return (T)Part(typeof(T), parent, name);
    }

    private static Component Part(Type t, Transform parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(t))
        {
            go.AddComponent<UnityEngine.UI.Image>();
        }
        Component part = go.GetComponent(t) ?? go.AddComponent(t);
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
            if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && (value == null || value is UnityEngine.Object o && !o || value is IList l && l.Count == 0 && !f.FieldType.IsArray))
            {
                value = Make(f.FieldType, f.Name, parent);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }
    }

    private static object Make(Type t, string name, Transform parent)
    {
        if (t == typeof(GameObject))
        {
            return Part(typeof(Transform), parent, name).gameObject;
        }
        if (typeof(Component).IsAssignableFrom(t))
        {
            for (Transform owner = parent; t.Assembly == Game && owner; owner = owner.parent)
            {
                if (owner.GetComponent(t) is Component found)
                {
                    return found;
                }
            }
            return t.IsAbstract ? null : Part(t, parent, name);
        }
        if (t == typeof(Sprite) || t == typeof(Texture2D))
        {
            return t == typeof(Sprite) ? new Sprite { name = name } : new Texture2D(1024, 64);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t))
        {
            return Activator.CreateInstance(t, true);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(t) || t.IsClass && t.Assembly == Game && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
        {
            object asset = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (f.FieldType == typeof(List<Sprite>) || f.FieldType == typeof(List<Color>) || f.FieldType == typeof(Vector3[]))
                {
                    f.SetValue(asset, Many(f.FieldType, f.Name, parent, 1001));
                }
                else if (f.GetValue(asset) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(asset, Activator.CreateInstance(f.FieldType));
                }
            }
            Wire(asset, parent);
            (asset as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return asset;
        }
        return t.IsArray && (t.GetElementType() == typeof(GameObject) || typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType())) ? Many(t, name, parent, typeof(Component).IsAssignableFrom(t.GetElementType()) || t.GetElementType() == typeof(GameObject) ? 5 : 14) : null;
    }
    /// <summary>An array or list of parts, sprites or colours, or five positions.</summary>
    private static object Many(Type t, string name, Transform parent, int count)
    {
        Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        if (element == typeof(Vector3))
        {
            return new[] { Vector3.zero, Vector3.right, Vector3.one, Vector3.up, Vector3.forward };
        }
        IList items = t.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(t);
        for (int i = 0; i < count; i++)
        {
            object item = element == typeof(Color) ? Color.white : Make(element, name + i, parent);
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
