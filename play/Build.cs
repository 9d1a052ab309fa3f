/*
 * Builds Unity objects in code. Obj makes a GameObject with an optional parent, a local position
 * and a named layer. Add and Asset create a component or a ScriptableObject and pass it to Set,
 * which writes each named field by reflection. Sprite, Frames and Clip make named empty sprites
 * and the frame-animation clips that use them.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity's scene and prefab files do for the game: creates objects and sets serialized fields
/// (private ones too) by name before Awake, as Unity's loader does.
/// </summary>
public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string layer = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the local values, so the position set next is relative to the
        // parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    public static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component, new()
    {
        var c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static T Asset<T>(params (string name, object value)[] fields) where T : ScriptableObject, new()
    {
        var asset = ScriptableObject.CreateInstance<T>();
        Set(asset, fields);
        return asset;
    }

    public static void Set(object target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo field = null;
            PropertyInfo property = null;
            // DeclaredOnly finds only members declared on the type itself, so the loop walks up
            // through base types to reach private fields declared in a base class; it stops at the
            // first type that has a match.
            for (var t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
            {
                // The second name is where an auto-property marked [field: SerializeField] keeps
                // its value, so names such as Value or Description reach it; a property is tried
                // only when neither field exists.
                field = t.GetField(name, flags) ?? t.GetField($"<{name}>k__BackingField", flags);
                property = field == null ? t.GetProperty(name, flags) : null;
            }
            // An unknown name throws and names the type, so a misspelt field fails while the scene
            // is built instead of leaving a default value.
            if (field != null) field.SetValue(target, value);
            else if (property != null) property.SetValue(target, value);
            else throw new ArgumentException($"{target.GetType().Name} has no field {name}");
        }
    }

    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static Sprite[] Frames(string name, int count)
    {
        var frames = new Sprite[count];
        // For example, Frames("player_move", 4) gives sprites named player_move_0 through
        // player_move_3.
        for (int i = 0; i < count; i++) frames[i] = Sprite($"{name}_{i}");
        return frames;
    }

    public static FrameAnimationController.AnimationClip Clip(string name, Sprite[] frames, bool loop = true)
        => new FrameAnimationController.AnimationClip { Name = name, Frames = frames, Loop = loop };
}
