/*
 * Sets up Tapjoy's Unity-side hooks once per process. The first Awake sets a static flag and
 * installs the Android API binding. It then subscribes to SceneManager's active-scene-changed,
 * loaded and unloaded events, and gives UnityDependency delegates for the scene count, the active
 * scene, scene lookup by index and JSON serialization. Every Unity Scene reaches UnityDependency
 * as a SceneCompat built by Wrap, so it receives plain values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
	// Ensures all necessary elements are initialized- all Unity-Specific code goes here
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		/// <summary>
		/// Static, so later instances, including those in newly loaded scenes, skip the setup and
		/// no scene handler is subscribed twice.
		/// </summary>
		static private bool initialized;
		
		void Awake()
		{
			if(!initialized)
			{
				initialized = true;
				ApiBindingAndroid.Install();

				// delegates for cross-scene features
				UnityEngine.Events.UnityAction<Scene, Scene> onActiveSceneChanged =
				(Scene oldScene, Scene newScene) =>	{ UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene)); };
				SceneManager.activeSceneChanged += onActiveSceneChanged;

				UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onSceneLoaded =
				(Scene scene, LoadSceneMode mode) => { UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode); };
				SceneManager.sceneLoaded += onSceneLoaded;

				UnityEngine.Events.UnityAction<Scene> onSceneUnloaded = 
				(Scene scene) => { UnityDependency.OnSceneUnloaded(Wrap(scene)); };
				SceneManager.sceneUnloaded += onSceneUnloaded;

				UnityDependency.sceneCount = delegate { return SceneManager.sceneCount; };
				UnityDependency.GetActiveScene = delegate { return Wrap(SceneManager.GetActiveScene()); };
				UnityDependency.GetSceneAt = delegate (int index) { return Wrap(SceneManager.GetSceneAt(index)); };

				//replace the default JsonUtility
				UnityDependency.ToJson = JsonUtility.ToJson;
			}
		}
		
		static SceneCompat Wrap(Scene scene)
		{
			return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
		}
	}
}
