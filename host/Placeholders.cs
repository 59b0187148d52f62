using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Does the serializer's part for objects that no scene or prefab file describes: a serialized field
    /// left null gets the game's config of its type, else a blank placeholder (a new ScriptableObject, a
    /// new GameObject carrying the component, each with its type's data where there is some), and strings,
    /// lists, dictionaries and serializable classes are never null. Scene references become children of their
    /// owner; prefabs and assets live under an inactive root kept across scenes. One placeholder a game type
    /// and scene, so references that point at each other end.
    /// </summary>
    public class Placeholders
    {
        private const int MaxDepth = 8;
        private static readonly Assembly Game = typeof(Config).Assembly;
        private static readonly Dictionary<Type, Object> _assets = new Dictionary<Type, Object>();
        private static readonly Dictionary<string, Object> _named = new Dictionary<string, Object>();
        private static Transform _assetRoot;
        private readonly Dictionary<Type, Object> _scene = new Dictionary<Type, Object>();
        private readonly HashSet<Type> _held = new HashSet<Type>();

        /// <summary>Fills target's serialized fields; asset makes its references prefabs and assets.</summary>
        public void Fill(object target, Transform owner, bool asset, int depth = 0)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            asset |= target is ScriptableObject;
            for (Type t = target.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
            {
                FieldInfo[] fields = t.GetFields(all);
                foreach (FieldInfo field in fields)
                {
                    // A reference the inspector doesn't show was never set by a scene or prefab: the game sets it itself.
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsNotSerialized || field.IsInitOnly
                        || (field.IsDefined(typeof(HideInInspector)) && typeof(Object).IsAssignableFrom(field.FieldType)))
                    {
                        continue;
                    }
                    string key = t.Name + "." + field.Name;
                    object value = field.GetValue(target);
                    if (value == null)
                    {
                        // A field named a prefab holds another asset, not a part of its owner.
                        bool other = field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                            || Scenes.PrefabReferences.Contains(key);
                        // What the prefab carried is named by the class of the object that holds the field, or the field's class.
                        if (!Scenes.PrefabComponents.TryGetValue(target.GetType().Name + "." + field.Name, out Type[] carried))
                        {
                            Scenes.PrefabComponents.TryGetValue(key, out carried);
                        }
                        // Fields of one class that hold the same type hold different objects (its buttons, its panels).
                        bool own = fields.Count(f => f.FieldType == field.FieldType) > 1;
                        // A component its owner's object carries is the one a reference to that type means; a plain
                        // Transform field names another object (a container, a point), as a script has its own transform,
                        // and so does a field that names a part of its own.
                        value = own || other || carried != null || owner == null || !typeof(Component).IsAssignableFrom(field.FieldType)
                            || field.FieldType == typeof(Transform) ? null
                            : owner.GetComponent(field.FieldType);
                        // A part's reference to a game component that an object above it carries is that one (a unit's
                        // movement and its unit).
                        bool above = !own && !other && field.FieldType.Assembly == Game;
                        for (Transform up = owner?.parent; value == null && above && up != null; up = up.parent)
                        {
                            value = up.GetComponent(field.FieldType);
                        }
                        // A part's control that is its owner's (a language picker's Apply is its settings window's): one for both.
                        Component holder = null;
                        FieldInfo shared = null;
                        if (Scenes.OwnersParts.TryGetValue(key, out string held))
                        {
                            string[] heldField = held.Split('.');
                            holder = owner.parent.GetComponents<Component>().First(c => c.GetType().Name == heldField[0]);
                            for (Type h = holder.GetType(); shared == null; h = h.BaseType)
                            {
                                shared = h.GetField(heldField[1], all);
                            }
                            value = shared.GetValue(holder);
                        }
                        // An installer's reference to a live object of its scene or context is built beside it.
                        bool live = Scenes.LiveReferences.Contains(key);
                        value = value ?? (Scenes.ReferencesAbove.Contains(key) ? null
                            : Make(field.FieldType, field.Name, other ? null : owner, (asset || other) && !live, depth, carried, own));
                        shared?.SetValue(holder, value);
                        if (Scenes.TaggedParts.TryGetValue(key, out string tag))
                        {
                            ((GameObject)value).tag = tag;
                        }
                        if (Scenes.HeldParts.Contains(key))
                        {
                            Transform part = ((Component)value).transform;
                            part.SetParent(NewObject(field.Name + "Holder", part.parent, false).transform, false);
                        }
                        if (Scenes.HeadedContainers.TryGetValue(key, out string heading))
                        {
                            NewObject("Heading", ((Component)value).transform, false).AddComponent<TMPro.TextMeshProUGUI>().text = heading;
                        }
                        if (Scenes.HiddenParts.Contains(key))
                        {
                            ((value as Component)?.gameObject ?? value as GameObject)?.SetActive(false);
                        }
                        if (Scenes.DisabledParts.Contains(key))
                        {
                            ((Behaviour)value).enabled = false;
                        }
                    }
                    else if (value is System.Collections.IList parts && parts.Count == 0 && owner != null
                        && Scenes.PartsBeside.Contains(key))
                    {
                        foreach (Component beside in owner.GetComponents(field.FieldType.GetGenericArguments()[0]))
                        {
                            parts.Add(beside);
                        }
                    }
                    else if ((field.FieldType.IsValueType || field.FieldType.IsSerializable) && !field.FieldType.IsEnum
                        && !typeof(Object).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == Game && depth < MaxDepth)
                    {
                        // A struct or serializable class, written in the data or not, has its missing fields filled too.
                        Fill(value, owner, asset, depth + 1);
                    }
                    foreach (object part in value as Array ?? new[] { value })
                    {
                        // A prefab part's own data, by its owner's class and field: SettingsWindow.targetFramerateDropdown.json.
                        if (part is Component)
                        {
                            Load(part, key);
                        }
                        // A prefab object's components, by its class and field and the component's class:
                        // InfoPanelFooter.repairButtonPrefab.TooltipTriggerUI.json.
                        foreach (Component beside in (part as GameObject)?.GetComponents<Component>() ?? new Component[0])
                        {
                            Load(beside, key + "." + beside.GetType().Name);
                        }
                    }
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>Makes an object the scene holds the one that references to its type in that scene get.</summary>
        public void Own(Component component)
        {
            _scene[component.GetType()] = component;
            _held.Add(component.GetType());
        }

        /// <summary>The config of type, or a filled placeholder of it, as an asset or a scene object.</summary>
        public object Make(Type type, bool asset = true)
        {
            return Make(type, type.Name, null, asset, 0);
        }

        /// <summary>
        /// One of several assets of a type, by its own name, which the game looks it up by: "GroupDraft/player" has its
        /// data in GroupDraft/player.json.
        /// </summary>
        public object Make(Type type, string name)
        {
            string path = type.Name + "/" + name;
            if (!_named.TryGetValue(path, out Object made))
            {
                made = (Object)Activator.CreateInstance(type, true);
                made.name = name;
                _named[path] = made;
                Load(made, path);
                Fill(made, null, true);
                Call(made, "Awake");
                Call(made, "OnEnable");
            }
            return made;
        }

        private object Make(Type type, string name, Transform owner, bool asset, int depth, Type[] carried = null, bool own = false)
        {
            // A field holds the concrete component its prefab carried, of the field's type or derived from it.
            type = carried != null && type.IsAssignableFrom(carried[0]) ? carried[0] : type;
            // A reference to an object the scene holds, from the scene or an installer, is that object.
            if (_held.Contains(type))
            {
                return _scene[type];
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray && carried != null)
            {
                // An array its prefab filled holds one part carrying what it lists.
                Array parts = Array.CreateInstance(type.GetElementType(), 1);
                parts.SetValue(Make(type.GetElementType(), name, owner, asset, depth, carried, true), 0);
                return parts;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            }
            // The game's objects and the assets are one placeholder each, filled afresh, so only plain values nest too deep.
            bool shared = !own && typeof(Object).IsAssignableFrom(type)
                && (type.Assembly == Game || typeof(ScriptableObject).IsAssignableFrom(type));
            if ((depth >= MaxDepth && !shared) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                return null;
            }
            if (typeof(Config).IsAssignableFrom(type))
            {
                return typeof(Configs).GetMethod(nameof(Configs.GetConfig)).MakeGenericMethod(type).Invoke(null, null);
            }
            if (typeof(GameObject) == type)
            {
                return carried != null
                    ? ((Component)Make(carried[0], name, owner, asset, depth, carried, own))?.gameObject
                    : NewObject(name, owner, asset);
            }
            if (!typeof(Object).IsAssignableFrom(type))
            {
                // Lists, and the dictionaries Odin serializes, start empty.
                bool list = type.IsGenericType
                    && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>));
                bool plain = list || (type.IsClass && type.IsSerializable && (type.Assembly == Game || type.Assembly == typeof(Object).Assembly));
                if (!plain)
                {
                    return null;
                }
                // A class with no parameterless constructor is made as the serializer makes it, without running one.
                object instance = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                if (!list)
                {
                    Fill(instance, owner, asset, depth + 1);
                }
                return instance;
            }
            // The engine's components hold no game references, so each field gets its own.
            Dictionary<Type, Object> known = asset ? _assets : _scene;
            // A part of a prefab is that prefab's own: a component another prefab holds is not shared with it.
            if (shared && known.TryGetValue(type, out Object made) && made != null
                && (owner == null || !(made is Component part) || Top(part.transform) == Top(owner)))
            {
                // One referred to first from elsewhere still carries what its prefab carried.
                Carry((made as Component)?.gameObject, carried);
                return made;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // As an asset loads: its data first, then Awake and OnEnable.
                made = (Object)Activator.CreateInstance(type, true);
                Load(made);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = NewObject(shared ? type.Name : name, owner, asset);
                made = go.GetComponent(type) ?? go.AddComponent(type);
                if (Scenes.PrefabLayers.TryGetValue(type, out string layer))
                {
                    go.layer = LayerMask.NameToLayer(layer);
                    go.AddComponent<BoxCollider>();
                }
                Carry(go, carried);
                // The parts under it that the code finds among its children.
                foreach (Type[] child in Scenes.PrefabChildren.TryGetValue(type, out Type[][] children) ? children : new Type[0][])
                {
                    Carry(NewObject(child[0].Name, go.transform, false), child);
                }
                // A control carries the player of its sounds beside it, as the scenes' controls did.
                Carry(go, Scenes.ControlSounds.TryGetValue(type, out Type sound) ? new[] { sound } : null);
                Carry(go, Scenes.CarriedBeside.TryGetValue(type, out Type[] beside) ? beside : null);
                // A context prefab runs the installers it carries.
                go.GetComponent<Zenject.Context>()?.Installers.AddRange(go.GetComponents<Zenject.MonoInstaller>());
                Load(made);
                if (made is Selectable control)
                {
                    // A control is drawn by an image beside it, as the editor makes one.
                    control.image = go.AddComponent<Image>();
                }
                foreach (Renderer renderer in go.GetComponents<Renderer>())
                {
                    // A renderer, its own or one its object requires, draws with a blank material, as missing art.
                    renderer.sharedMaterial = new Material((Shader)null);
                }
            }
            else
            {
                // A material is blank, as missing art.
                made = type == typeof(Material) ? new Material((Shader)null)
                    : type.GetConstructor(Type.EmptyTypes) == null ? null : (Object)Activator.CreateInstance(type);
            }
            if (made == null)
            {
                return null;
            }
            if (shared)
            {
                made.name = type.Name;
                known[type] = made;
            }
            depth = shared ? 0 : depth + 1;
            Fill(made, (made as Component)?.transform, asset, depth);
            // The game components beside it, required by it or carried by its prefab, are filled too.
            foreach (Component required in (made as Component)?.GetComponents<Component>() ?? new Component[0])
            {
                if (required != made && required.GetType().Assembly == Game)
                {
                    Fill(required, required.transform, asset, depth);
                }
            }
            if (made is ScriptableObject)
            {
                Call(made, "Awake");
                Call(made, "OnEnable");
            }
            return made;
        }

        /// <summary>Overwrites an asset with the game's data for its type (or the named one), a JSON file in the data folder, where there is one.</summary>
        public static void Load(object asset, string name = null)
        {
            string path = Path.Combine(Application.dataPath, (name ?? asset.GetType().Name) + ".json");
            if (File.Exists(path))
            {
                DataReader.Populate(File.ReadAllText(path), asset);
            }
        }

        private static void Carry(GameObject go, Type[] carried)
        {
            foreach (Type beside in go == null ? Type.EmptyTypes : carried ?? Type.EmptyTypes)
            {
                if (go.GetComponent(beside) == null)
                {
                    go.AddComponent(beside);
                }
            }
        }

        private static void Call(object target, string message)
        {
            for (Type t = target.GetType(); t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    Scenes.Guard(() => method.Invoke(target, null));
                    return;
                }
            }
        }

        /// <summary>The prefab or scene object the transform is part of.</summary>
        private static Transform Top(Transform transform)
        {
            while (transform.parent != null && transform.parent != _assetRoot)
            {
                transform = transform.parent;
            }
            return transform;
        }

        private static GameObject NewObject(string name, Transform owner, bool asset)
        {
            if (asset && _assetRoot == null)
            {
                var root = new GameObject("Assets");
                root.SetActive(false);
                Object.DontDestroyOnLoad(root);
                _assetRoot = root.transform;
            }
            var go = new GameObject(name);
            // A blank object may stand for a piece of UI, and the engine's RectTransform serves as a plain one too.
            go.AddComponent<RectTransform>();
            // A prefab's own references stay inside it; other assets hang under the asset root.
            go.transform.SetParent(asset && (owner == null || owner.root != _assetRoot) ? _assetRoot : owner, false);
            return go;
        }
    }
}
