/*
 * The boot scene, built in code as the Unity scene and its prefabs would hold it: the GameManager with its manager
 * prefabs, and each area's part (Scene_*.cs). References that only show something are filled by one generic step
 * with blank placeholder objects named after the field. Art is a blank placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class BootScene
{
	public class Context
	{
		public Settings				Settings;
		public GameObject			SceneRoot;
		public GameObject			PrefabRoot;
		public List<GameObject>		ManagerPrefabs	= new List<GameObject>();
		public GameManager			GameManager;

		/// <summary>A new prefab: a child of the inactive prefab root, so it runs only as a clone.</summary>
		public GameObject Prefab(string name, params Type[] components)
		{
			return Create(name, PrefabRoot.transform, components);
		}

		/// <summary>A new object of the scene, awoken when the scene is activated.</summary>
		public GameObject SceneObject(string name, params Type[] components)
		{
			return Create(name, SceneRoot.transform, components);
		}

		public T Placeholder<T>(string name) where T : Object
		{
			return (T)BootScene.Placeholder(typeof(T), name, null);
		}

		static GameObject Create(string name, Transform parent, Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			foreach (Type type in components)
			{
				go.AddComponent(type);
			}
			return go;
		}
	}

	static partial void AddPlatform(Context ctx);
	static partial void AddWorld(Context ctx);
	static partial void AddMeta(Context ctx);
	static partial void AddGui(Context ctx);
	static partial void AddNet(Context ctx);

	public static Context Build(Settings settings)
	{
		Context ctx = new Context();
		ctx.Settings = settings;
		ctx.PrefabRoot = new GameObject("Prefabs");
		ctx.PrefabRoot.SetActive(false);
		Object.DontDestroyOnLoad(ctx.PrefabRoot);
		ctx.SceneRoot = new GameObject("Scene");
		ctx.SceneRoot.SetActive(false);

		ctx.GameManager = ctx.SceneObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();

		AddPlatform(ctx);
		AddWorld(ctx);
		AddMeta(ctx);
		AddGui(ctx);
		AddNet(ctx);

		ctx.GameManager.managerPrefabs = ctx.ManagerPrefabs.ToArray();
		FillPlaceholders(ctx.PrefabRoot);
		FillPlaceholders(ctx.SceneRoot);
		AddGuiTemplates(ctx);
		ctx.SceneRoot.SetActive(true);
		return ctx;
	}

	/// <summary>
	/// Gives every null reference that only shows something (engine and UI library components, GUI widgets, art
	/// assets; on GUI components also plain objects) a blank placeholder named after the field, and so on down
	/// the placeholders' own fields (five levels: widgets may hold their own kind). Data references are set by each area's part and left alone here.
	/// </summary>
	static void FillPlaceholders(GameObject root)
	{
		foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			FillPlaceholders(behaviour, 0);
		}
	}

	static void FillPlaceholders(Object owner, int depth)
	{
		FillPlaceholders(owner, owner is Component ? ((Component)owner).transform : null, IsGui(owner.GetType()), depth, "");
	}

	/// <summary>Whether the type is one of the game's [Serializable] parts (a plain class the inspector shows inline).</summary>
	static bool IsSerializablePart(Type type)
	{
		return type.IsClass && type.Assembly == typeof(GameManager).Assembly && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
	}

	/// <summary>
	/// Fills the fields of owner, a component, an asset or a [Serializable] part of one; a part's placeholders are
	/// named after the part's field too (versus.button), so that buttons of different parts can be told apart.
	/// The fields are read in the inspector's order. A transition is the panel of the fields after it whose names
	/// it begins (rewardTransition: rewardButton, rewardCountLabel) in its [Header] group, and a part's own
	/// transition of all the part's fields after it: their placeholders go under it, so hiding the panel hides them.
	/// </summary>
	static void FillPlaceholders(object owner, Transform parent, bool isGui, int depth, string prefix)
	{
		List<Type> types = new List<Type>();
		for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
		{
			types.Insert(0, type);
		}
		Dictionary<string, Transform> panels = new Dictionary<string, Transform>(StringComparer.OrdinalIgnoreCase);
		foreach (Type type in types)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsDefined(typeof(HeaderAttribute), false))
				{
					panels = panels.Where(panel => panel.Key == "").ToDictionary(panel => panel.Key, panel => panel.Value, StringComparer.OrdinalIgnoreCase);
				}
				Transform under = panels.Where(panel => field.Name.StartsWith(panel.Key, StringComparison.OrdinalIgnoreCase)).OrderBy(panel => -panel.Key.Length).Select(panel => panel.Value).FirstOrDefault() ?? parent;
				bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
				if (!serialized || field.IsInitOnly)
				{
					continue;
				}
				Type fieldType = field.FieldType;
				if (isGui && fieldType.IsArray && IsDisplayOnly(fieldType.GetElementType()) && typeof(Component).IsAssignableFrom(fieldType.GetElementType()) && field.GetValue(owner) is Array && ((Array)field.GetValue(owner)).Length == 0)
				{
					// An empty array of widgets gets one blank widget, as the callers index its first.
					Array widgets = Array.CreateInstance(fieldType.GetElementType(), 1);
					widgets.SetValue(Placeholder(fieldType.GetElementType(), prefix + field.Name + "0", under), 0);
					field.SetValue(owner, widgets);
					continue;
				}
				if (IsSerializablePart(fieldType) && depth < 5)
				{
					object part = field.GetValue(owner) ?? Activator.CreateInstance(fieldType, true);
					field.SetValue(owner, part);
					FillPlaceholders(part, under, isGui, depth + 1, prefix + field.Name + ".");
					continue;
				}
				if (depth > 0 && fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && IsSerializablePart(fieldType.GetGenericArguments()[0]) && depth < 5)
				{
					// A blank widget's list of settings gets one entry of defaults, as a new component in the editor would.
					System.Collections.IList list = (System.Collections.IList)field.GetValue(owner);
					if (list != null && list.Count == 0)
					{
						object entry = Activator.CreateInstance(fieldType.GetGenericArguments()[0], true);
						FillPlaceholders(entry, under, isGui, depth + 1, prefix + field.Name + ".");
						list.Add(entry);
					}
					continue;
				}
				bool displayOnly = IsDisplayOnly(fieldType) || isGui && fieldType == typeof(GameObject);
				if (displayOnly && !typeof(Component).IsAssignableFrom(fieldType) && fieldType != typeof(GameObject) && fieldType != typeof(Material) && fieldType != typeof(Texture2D) && fieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					continue;
				}
				if (displayOnly && field.GetValue(owner) as Object == null)
				{
					Object placeholder = Placeholder(fieldType, prefix + field.Name, under);
					field.SetValue(owner, placeholder);
					if ((placeholder is MonoBehaviour || placeholder is ScriptableObject) && depth < 5)
					{
						FillPlaceholders(placeholder, depth + 1);
					}
				}
				if (field.GetValue(owner) is GUITransition && field.Name.EndsWith("Transition", StringComparison.OrdinalIgnoreCase))
				{
					panels[field.Name.Substring(0, field.Name.Length - "Transition".Length)] = ((GUITransition)field.GetValue(owner)).transform;
				}
			}
		}
	}

	static bool IsGui(Type type)
	{
		return type.Name.StartsWith("UI") || type.Name.StartsWith("Tween") || type.Name.StartsWith("GUI") || typeof(GUIButton).IsAssignableFrom(type);
	}

	static bool IsDisplayOnly(Type type)
	{
		if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(GameObject) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
		{
			return false;
		}
		if (typeof(GUIScreen).IsAssignableFrom(type) || typeof(GUIPiece).IsAssignableFrom(type) || type == typeof(GUIScreenManager))
		{
			return false;
		}
		return type.Namespace == "UnityEngine" || IsGui(type) || type == typeof(PrefabReference) || type == typeof(TextureResourceLoader) || type == typeof(CommentMessageBag) || type == typeof(ModelRenderer) || type == typeof(HoverRotate) || type == typeof(SpeechBag);
	}

	static Object Placeholder(Type type, string name, Transform parent)
	{
		if (typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (component is Renderer)
			{
				((Renderer)component).sharedMaterial = (Material)Placeholder(typeof(Material), name, null);
			}
			return component;
		}
		if (type == typeof(GameObject))
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			return go;
		}
		Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : type == typeof(Material) ? new Material((Shader)null) : type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
		asset.name = name;
		return asset;
	}
}
