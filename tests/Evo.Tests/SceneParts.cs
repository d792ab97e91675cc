using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>A menu scene's objects, built as the scene holds them.</summary>
internal static class SceneParts
{
    /// <summary>A component on a new inactive object, its public fields wired as a scene wires them.</summary>
    internal static T Make<T>(string name, Component parent = null) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
        go.SetActive(false);
        if (parent)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return Wire(go.AddComponent<T>());
    }

    private static T Wire<T>(T c) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetCustomAttribute<HideInInspector>() != null || (f.GetValue(c) is Object o && o) || (t.Assembly == typeof(ColorAvatar).Assembly && t != typeof(ColorAvatar)))
            {
                continue;
            }
            if (t == typeof(GameObject))
            {
                f.SetValue(c, Child(c, f.Name).gameObject);
            }
            else if (typeof(Component).IsAssignableFrom(t))
            {
                Transform child = Child(c, f.Name);
                if (typeof(Selectable).IsAssignableFrom(t))
                {
                    child.gameObject.AddComponent<Image>();
                }
                f.SetValue(c, Wire(child.gameObject.AddComponent(t == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : t)));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }
        return c;
    }

    /// <summary>Sets a field as the scene wires it, a [SerializeField] one that is not public too.</summary>
    internal static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Runs frames until done, at most the given number; true once done.</summary>
    internal static bool Until(Func<bool> done, int frames = 300) => FrameRunner.RunUntil(done, frames);

    /// <summary>An asset as Unity loads it: made, then OnEnable.</summary>
    internal static T Asset<T>() where T : ScriptableObject
    {
        T asset = (T)Activator.CreateInstance(typeof(T), true);
        typeof(T).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(asset, null);
        return asset;
    }

    internal static Transform Child(Component parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.transform;
    }
}
