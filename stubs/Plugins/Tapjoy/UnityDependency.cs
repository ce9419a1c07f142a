// Stand-in for the Tapjoy SDK's UnityCompat layer (UnityDependency, SceneCompat): scene callbacks log what they receive.
using System;
using UnityEngine;

namespace TapjoyUnity.Internal.UnityCompat
{
	/// <summary>
	/// A copy of a Unity scene's data, so the SDK side works without Unity's Scene type.
	/// </summary>
	public class SceneCompat
	{
		public readonly object scene;
		public readonly bool isValid;
		public readonly int buildIndex;
		public readonly string name;
		public readonly string path;

		public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
		{
			this.scene = scene;
			this.isValid = isValid;
			this.buildIndex = buildIndex;
			this.name = name;
			this.path = path;
		}

		public override string ToString()
		{
			return "'" + name + "' (index " + buildIndex + ", path '" + path + "', " + (isValid ? "valid" : "invalid") + ")";
		}
	}

	public static class UnityDependency
	{
		// Set by TapjoyUnityInit so the SDK can ask Unity about its scenes and serialize objects.
		public static Func<int> sceneCount;
		public static Func<SceneCompat> GetActiveScene;
		public static Func<int, SceneCompat> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
		{
			Debug.Log("Tapjoy active scene changed from " + oldScene + " to " + newScene);
		}

		public static void OnSceneLoaded(SceneCompat scene, int mode)
		{
			Debug.Log("Tapjoy scene loaded " + scene + " mode " + mode);
		}

		public static void OnSceneUnloaded(SceneCompat scene)
		{
			Debug.Log("Tapjoy scene unloaded " + scene);
		}
	}
}
