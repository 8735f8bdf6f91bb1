/*
 * Assembles the game's root object. RegisterViews maps each screen and dialog model type to its
 * view. Build then puts every _sameObject component on one root, builds each _elsewhere type as an
 * active child, and gathers all of them into a scene list. PointAtSceneObjects replaces fields
 * that still hold separate placeholder components with the matching scene component. Afterwards
 * SceneValues.Apply and the server, retry and loading settings are applied to the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kiss.ActionItems;
using Kiss.ActionLeague;
using Kiss.Advertisement;
using Kiss.Audio;
using Kiss.Config;
using Kiss.IAP;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Room;
using Kiss.Sales;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.Effects;
using Mellemex.EventLog;
using Mellemex.Socnet;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityStandIn;

namespace Kiss.Host
{
	// Does what the game's scene did: the objects GameInitializer gets or finds, with the values the scene held.
	public static class SceneBuilder
	{
		public const string defaultServerUrl = "http://127.0.0.1:5080/";
		public const string socketPath = "socket";

		/// <summary>
		/// Built together on the single root object; this order is also the order of the scene
		/// list, so these entries are matched first in PointAtSceneObjects.
		/// </summary>
		private static readonly Type[] _sameObject =
		{
			typeof(GameInitializer), typeof(PushNotifications), typeof(MagicBoxesController), typeof(SalesSliderController),
			typeof(OffersController), typeof(NiceOffersController), typeof(OfflineRoomController), typeof(SalesController),
			typeof(Advertising), typeof(ActionLeagueController), typeof(ActionItemsController),
			typeof(InGameNotificationControllerView), typeof(SessionStatsHandler)
		};

		/// <summary>
		/// Each type here gets its own child object under the root, appended to the scene list in
		/// this order after the root's components.
		/// </summary>
		private static readonly Type[] _elsewhere =
		{
			typeof(PlayerStats), typeof(GameConfig), typeof(UnityDeeplinks), typeof(PerformanceStatistics), typeof(LoadingScreen),
			typeof(DebugUtils), typeof(MellemexEventLogger), typeof(FlyingPrizesAnimator), typeof(GiftAnimator),
			typeof(RoomAvatarEffectsCache), typeof(ScreenRect), typeof(GameAudio), typeof(FlyingItemsAnimator),
			typeof(FlyingActionLeagueEffects), typeof(ConsoleCommandsHelper)
		};

		public static void RegisterViews()
		{
			foreach (Type type in typeof(GameInitializer).Assembly.GetTypes())
			{
				var screen = type.GetCustomAttribute<ScreenResource>(true);
				if (screen != null)
				{
					// The view type is the generic argument of the model's AScreenViewModel<> base
					// when there is one; otherwise the attribute's viewType is used.
					Engine.RegisterScene(screen.sceneName, ViewType(type, typeof(AScreenViewModel<>)) ?? screen.viewType);
				}
				var dialog = type.GetCustomAttribute<DialogResource>(true);
				if (dialog != null)
				{
					// Dialog prefabs are registered under the Dialogs/hdpi/ prefix followed by the
					// attribute's prefab name, with the view found the same way through ADialog<>.
					Engine.RegisterPrefab("Dialogs/hdpi/" + dialog.prefabName, ViewType(type, typeof(ADialog<>)) ?? dialog.viewType);
				}
			}
			Engine.RegisterPrefab("Dialogs/Resources/FreeNoviceBonus/UniversalStatsItem", typeof(UniversalDailyRewardView));
		}

		public static GameObject Build(string serverUrl = defaultServerUrl)
		{
			RegisterViews();
			Engine.resourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
			// Set before the Build calls below, so SceneValues.Apply is already in place as the
			// onBuilt callback when they run.
			Engine.onBuilt = SceneValues.Apply;
			GameObject root = Engine.Build(_sameObject);
			// Components of the _sameObject types come first, in array order.
			var scene = new List<Component>(_sameObject.Select(t => root.GetComponent(t)));
			// Any other components the build left on the root follow, skipping the Transform and
			// those already listed.
			scene.AddRange(root.GetComponents<Component>().Where(c => !(c is Transform) && !scene.Contains(c)));
			foreach (Type type in _elsewhere)
			{
				GameObject child = Engine.Build(type);
				child.transform.SetParent(root.transform);
				child.SetActive(true);
				// Only the component of the requested type on each child enters the scene list,
				// not the child's other components.
				scene.Add(child.GetComponent(type));
			}
			PointAtSceneObjects(root, scene);
			SceneValues.Apply(root);

			string url = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
			root.GetComponent<GameInitializer>().connectRetryDelay = new[] { 2 };
			root.GetComponent<BackendConnectionSettings>().serversSettings = new List<BackendConnectionSettings.ServerSettings>
			{
				new BackendConnectionSettings.ServerSettings { name = "Product", serverUrl = url, socketUrl = "ws" + url.Substring(4) + socketPath }
			};
			root.GetComponent<SocialNetwork>().testLoginFail = false;
			root.GetComponentInChildren<LoadingScreen>(true).appearTime = 0.2f;
			return root;
		}

		private static void PointAtSceneObjects(GameObject root, List<Component> scene)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				// DeclaredOnly lists only the fields each class declares itself, so walking up to
				// MonoBehaviour is what reaches private fields of base classes.
				for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Matching uses the exact runtime type, so a field typed as a base class
						// or interface is never redirected; the first scene entry of that type
						// wins.
						Component target = scene.FirstOrDefault(c => field.FieldType == c.GetType());
						var placeholder = field.GetValue(behaviour) as Component;
						// Null fields, fields already pointing at the target and fields pointing
						// at any scene component are left as they are.
						if (target == null || placeholder == null || placeholder == target || scene.Contains(placeholder))
						{
							continue;
						}
						field.SetValue(behaviour, target);
						// The placeholder's whole GameObject is destroyed, not just the component.
						UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first generic argument of the nearest type in the chain built from the given
		/// open generic (a model deriving from ADialog&lt;V&gt; yields V), or null if there is
		/// none.
		/// </summary>
		private static Type ViewType(Type model, Type generic)
		{
			for (Type type = model; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == generic)
				{
					return type.GetGenericArguments()[0];
				}
			}
			return null;
		}
	}
}
