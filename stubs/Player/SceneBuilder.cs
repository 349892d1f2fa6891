// Stand-in for the game's scene file and prefabs: builds in code the objects, window prefabs and references the engine would load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>What the scene's AppConfigManager holds: server addresses and ids (all local).</summary>
	public sealed class PlayerSettings
	{
		public string LobbyUrl = "http://127.0.0.1:8080/";
		public string AppVersion = "1.0";
		/// <summary>More AppConfigManager fields by name (string, int or bool); by default the scene's VK groups (local ids) the profile joins.</summary>
		public Dictionary<string, string> Config = new Dictionary<string, string> { ["VKGroupId"] = "1", ["VKGroupIdExtra"] = "2" };

		internal string Base => LobbyUrl.EndsWith("/") ? LobbyUrl : LobbyUrl + "/";

		internal IEnumerable<KeyValuePair<string, string>> Fields()
		{
			string b = Base;
			yield return new KeyValuePair<string, string>("AppVersion", AppVersion);
			yield return new KeyValuePair<string, string>("lobbyServerURL", b);
			yield return new KeyValuePair<string, string>("serverStaticURL", b + "static/");
			yield return new KeyValuePair<string, string>("USER_SOCIAL_INFO_URL", b + "mobile/social/info");
			yield return new KeyValuePair<string, string>("SocialRequestVKConnectURL", b + "mobile/social/vk/connect");
			yield return new KeyValuePair<string, string>("SocialRequestVKJoinGroupURL", b + "mobile/social/vk/joingroup");
			yield return new KeyValuePair<string, string>("serverLogURL", b + "mobile/debug");
			foreach (var kv in Config) yield return kv;
		}
	}

	/// <summary>The built scene: the singletons by type.</summary>
	public sealed class Scene
	{
		public readonly Dictionary<Type, Component> Singletons = new Dictionary<Type, Component>();
		public T Get<T>() where T : Component => Singletons.TryGetValue(typeof(T), out var c) ? (T)c : null;
		public UIManager UI => Get<UIManager>();
	}

	public static class SceneBuilder
	{
		static readonly Assembly GameAsm = typeof(ApplicationManager).Assembly;
		static readonly Assembly EngineAsm = typeof(GameObject).Assembly;
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// ApplicationManager.managersInitializationList, activated one per frame. An entry is an object:
		// its components joined by '+'. The first 20 are what the round windows (enabled before index 20)
		// and each later Awake/Start reach; each entry comes after what its own Awake/Start reaches.
		static readonly string[] Managers =
		{
			"AppConfigManager", "LangStorage", "NativeManager", "TaskUpdateManager", "GameConfig", "TimeManager",
			"ServerAPIMng", "DefinitionsManager", "BonusConfigMng", "PlayerModelManager", "Hero", "ResourcesManager",
			"SpriteRemoteManager", "SoundMng+AudioSource", "VisualConfig", "MicrobeSkinManager", "ServerRoomConnectionManager",
			"GameObjectFactory", "ServerSyncManager", "LifeCycleManager",
			"SimplePlayerInput", "CollisionMng", "DieHelper", "WallManager", "ParticleScaleManager", "MainUICamera+Camera",
			"CameraBehaviour+Camera", "SocialManager", "VKShareMng", "RoundEndWindowManager", "PlayerProfile",
		};
		// UIManager.uiWindowsGORound: the round's on-screen controls under the round root, enabled by EnableRoundWindows
		static readonly string[] RoundWindows =
		{
			"TalkButtonController+Animator", "RoundControls+Animator", "ScoreController", "LeaderboardWindow",
			"BoosterPanelController", "TurboButtonController", "JoystickManager", "BonusSlotController", "DirectionArrowManager",
		};
		// ApplicationManager.postManagersInitializationListMonobeh (enabled) and postManagersInitializationList (activated)
		static readonly string[] PostMonobeh = { "AdsManager" };
		static readonly string[] PostObjects = { "NotificationHandler", "GooglePlayServicesMng" };

		// the components the object of a field ("Owner.field") carries, what the code GetComponent<>s on it;
		// a GameObject field named *prefab* holds an asset (a prefab) whose copies carry them
		static readonly Dictionary<string, string> Carries = new Dictionary<string, string>
		{
			["AvatarPackWidget.avatarWidgetPrefab"] = "AvatarInPackWidget",
			["BoosterPanelController._boosterVisualItemPrefab"] = "BoosterVisualItem",
			["ChestResultWindow._prefabPrizeItem"] = "ChestPrizeWidget",
			["ChestWindow._prefabPrizeItem"] = "ChestPrizeWidget",
			["ChooseServerRoomWindow._scrollItemPrefab"] = "ServerRoomSelectWindowItem",
			["DailyAwardWindow._dayPrefab"] = "DailyAwardWindowItem",
			["DailyAwardWindow._arrowPrefab"] = "UISprite",
			["DiscountWindow._itemPrefab"] = "ShopWindowItem+UISprite+UIButton",
			["ShopWindow._itemPrefab"] = "ShopWindowItem+UISprite+UIButton",
			["RouletteTicketsWindow._itemPrefab"] = "ShopWindowItem+UISprite+UIButton",
			["InviteFriendsWindow._itemPrefab"] = "InviteFriendsWindowItem",
			["SocialRequestPrizeWindow._itemPrefab"] = "SocialRequestPrizeWindowItem",
			["SocialRequestWindow._prefabItem"] = "SocialRequestWindowItem",
			["HatInventoryWindowTab._scrollItemPrefab"] = "HatWindowItem",
			["TiesInventoryWindowTab.scrollItemPrefab"] = "TieWindowItem",
			["InventoryAvatarsTab.scrollItemPrefab"] = "AvatarPackWidget",
			["InventoryBoostersTab.inventoryWindowSlotPrefab"] = "InventoryWindowSlot",
			["InventoryBoostersTab.inventoryWindowBoosterPrefab"] = "InventoryWindowBooster",
			["RoulettePrizeItem._titlesPrefab"] = "RoulettePrizeTitle+UILabel+UIButton",
			["RouletteWindow._prizeItemPrefab"] = "RoulettePrizeItem",
			["RouletteWindow._slotPrefab"] = "RouletteItem+Animator",
			["StartGameRight.chestPrefab"] = "ChestWidget",
			["TieWindowItem.walletItemPrefab"] = "TieWalletItem",
			["TieWindowItem.boosterItemPrefab"] = "TieBoosterItem",
			["VisualCircle._boosterPrefab"] = "PlayerVisualBooster",
			["GameObjectFactory.BulletPrefab"] = "Model+VisualBullet+BulletBehavior",
			["GameObjectFactory.MicrobePrefab"] = "Model+VisualCircle+MicrobeBehaviour",
			["GameObjectFactory.FoodPrefab"] = "Model+Visual+FoodBehaviour",
			["GameObjectFactory.SpikePrefab"] = "Model+Visual+SpikeBehaviour",
			["GameObjectFactory.BonusPrefab"] = "Model+VisualBonus+BonusBehavior",
			["GameObjectFactory.AutoAimPrefab"] = "AutoAimBehaviour",
			["GameObjectFactory.QuestAimPrefab"] = "QuestAimBehaviour",
			["GridRenderer._textPrefab"] = "TextMeshPro",
			["VisualCircle._titleObject"] = "TextMeshPro",
			["VisualCircle._scoreObject"] = "TextMeshPro",
			["VisualCircle._meshObject"] = "MeshFilter+MeshRenderer",
			["VisualCircle._shieldObject"] = "MeshFilter+MeshRenderer",
			["VisualCircle.mainMeshBig"] = "MeshFilter",
			["PlayerVisualBooster"] = "SpriteRenderer",
			["WallManager._wallTop"] = "BoxCollider2D+Model+VisualWall",
			["WallManager._wallBot"] = "BoxCollider2D+Model+VisualWall",
			["WallManager._wallLeft"] = "BoxCollider2D+Model+VisualWall",
			["WallManager._wallRight"] = "BoxCollider2D+Model+VisualWall",
		};
		// list fields a scene fills ("Owner.field") with child objects carrying these components ('*n' repeats)
		static readonly Dictionary<string, string> Lists = new Dictionary<string, string>
		{
			["StartGameWindow.windowParts"] = "StartGameBottom,StartGameLeft,StartGameRight",
			["StartGameWindow.Slots"] = "InventoryWindowSlotItem*4",
			["StartGameRight.chestsGrid"] = "*5",
			["InitializeWindow._checks"] = "UISprite*4",
			["InitializeWindow._loadings"] = "UISprite*4",
			["GamesAwardWindow._checks"] = "*3",
			["TutorialWindow._desc"] = "*4",
			["TutorialWindow._dots"] = "UISprite*4",
			["SoundMng._auidoSourceQuoue"] = "AudioSource*4",
			["SoundMng._eatBonus"] = "AudioClip*3",
			["LeaderboardWindow._leaderItems"] = "LeaderItem*8",
			["BonusSlotController.Slots"] = "BonusSlotItem*4",
			["InventoryBoostersTab._buyButtons"] = "*3",
			["FreeCoinsWindow._randomBoosters"] = "UITexture*3",
		};
		// parts of an object tree: a game-typed field ("Owner.field") or an extra child ("Owner") carrying these components
		static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
		{
			["SocialRequestWindow._progressItem"] = "SocialRequestWindowProgress",
			["TutorialWindow"] = "TutorialDescController+Animator",
		};

		// the handlers the round's buttons call, bound in the scene: "Owner.field" or "Owner/new child" = "Target.Method"
		static readonly Dictionary<string, string> Bindings = new Dictionary<string, string>
		{
			["RoundControls._btnSplit"] = "SimplePlayerInput.OnDivideButtonClicked",
			["RoundControls._btnEject"] = "SimplePlayerInput.OnEjectButtonClicked",
			["RoundControls/stopButton"] = "LifeCycleManager.OnGameStopButtonPressed",
			["TurboButtonController/turboButton"] = "TurboButtonController.OnButtonPressed",
			["TalkButtonController/talkButton"] = "TalkButtonController.OnTalkButtonPressed",
		};
		// the handlers a script's own buttons call, bound in its prefab: "Owner.field" (its object), "Owner.field/child" (the
		// tree's object of that name, put under the field's object, or a new one) or "Owner/child" (the same, under the Owner's) = a method of the Owner
		static readonly Dictionary<string, string> OwnBindings = new Dictionary<string, string>
		{
			["InventoryBoostersTab._buttonTake"] = "OnInfoTake",
			["InventoryBoostersTab._infoDiv/_buyButtons0"] = "OnInfoBuy1",
			["InventoryBoostersTab._infoDiv/_buyButtons1"] = "OnInfoBuy10",
			["InventoryBoostersTab._infoDiv/_buyButtons2"] = "OnInfoBuy100",
			["InventoryBoostersTab._infoDiv/backButton"] = "OnInfoBack",
			["InventoryBoostersTab._swipeLeft"] = "OnSwipeLeft",
			["InventoryBoostersTab._swipeRight"] = "OnSwipeRight",
			["HatWindowItem._cToGear"] = "OnToGear",
			["HatInventoryWindowTab/rouletteButton"] = "OnButtonOpenRulette",
		};
		// a script's objects its prefab nests in another of its objects ("Owner.field" = "field"): a button's label, a panel's button
		static readonly Dictionary<string, string> Within = new Dictionary<string, string>
		{
			["ChestWidget._labelUnlock"] = "_btnCanUnlock", ["ChestWidget._labelTimer"] = "_divTimer",
			["ChestWindow._buttonCanUnlock"] = "_divCanUnlock", ["ChestWindow._buttonLocked"] = "_divLocked",
			["ChestWindow._buttonUnlocking"] = "_divUnlocking", ["ChestWindow._buttonCanOpen"] = "_divCanOpen",
			["ChestWindow._labelPrizeLocked"] = "_buttonLocked", ["ChestWindow._labelPrizeUnlocking"] = "_buttonUnlocking",
			["InventoryWindowSlot._textPrice"] = "_priceDiv", ["InventoryWindowSlot._textLevel"] = "_levelDiv",
			["InventoryWindowBooster._textLevel"] = "_bgLevel", ["AvatarInPackWidget.needLevelLable"] = "needLevelGO",
			["AvatarPackWidget.packPriceLable"] = "buyPackButton", ["AvatarPackWidget.packPriceIcon"] = "buyPackButton",
			["TieWindowItem.gearButtonText"] = "gearButton",
			["SocialRequestWindowItem._buttonNext"] = "_objectButton", ["SocialRequestWindowItem._textButton"] = "_objectButton", ["SocialRequestWindowItem._textTaken"] = "_objectTaken",
		};

		/// <summary>
		/// Builds the scene: window prefabs registered as "UI/&lt;name&gt;", the active ApplicationManager,
		/// UIManager and NativeManager objects, the inactive managers and the inactive UI root. The first
		/// Frame starts the game. Call Engine.Reset() first to build again in the same process.
		/// </summary>
		public static Scene Build(PlayerSettings settings)
		{
			var scene = new Scene();
			RegisterWindowPrefabs();

			// the UI root the ApplicationManager activates: lobby and round roots, the round windows
			var uiRootGo = Root("UI Root");
			var uiRoot = uiRootGo.AddComponent<UIRoot>();
			var lobbyRoot = Child(uiRootGo, "Lobby");
			var roundRoot = Child(uiRootGo, "Round");
			var roundWindows = RoundWindows.Select(e => Make(scene, e, roundRoot, false)).ToList();

			var managers = Managers.Select(e => Make(scene, e, null, false)).ToList();
			// scripts disabled in the scene on active objects: awake, enabled later
			var behaviours = new List<MonoBehaviour>();
			foreach (var go in PostMonobeh.Select(e => Make(scene, e, null, false)))
			{
				behaviours.Add(go.GetComponent<MonoBehaviour>());
				behaviours[behaviours.Count - 1].enabled = false;
				go.SetActive(true);
			}
			var postObjects = PostObjects.Select(e => Make(scene, e, null, false)).ToList();

			var ui = Make(scene, "UIManager", null, true).GetComponent<UIManager>();
			Set(ui, "uiRoot", uiRoot);
			Set(ui, "lobbyRoot", lobbyRoot);
			Set(ui, "roundRoot", roundRoot);
			Set(ui, "uiWindowsGORound", roundWindows);
			// NativeManager's object is found by name by the plugin's answers
			scene.Get<NativeManager>().gameObject.name = "NativeManager";
			var cam = scene.Get<CameraBehaviour>().GetComponent<Camera>();
			cam.gameObject.tag = "MainCamera";
			cam.orthographicSize = 50f;

			// the smiles atlas: a placeholder texture cut into the named sprites
			var atlas = (UIAtlas)Get(scene.Get<MicrobeSkinManager>(), "smileAtlasContainer");
			atlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) };
			for (int i = 1; i <= 9; i++)
				atlas.spriteList.Add(new UISpriteData { name = "communication_smile_" + i, x = (i - 1) % 4 * 64, y = (i - 1) / 4 * 64, width = 64, height = 64 });

			// the cells' colours: the default first, then those given by object id
			((List<Color>)Get(scene.Get<MicrobeSkinManager>(), "PlayerColors")).AddRange(new[] { Color.white, Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta });

			// the code's fixed web hosts (the VK API) go to the lobby stand-in under /<host>/, the device's VK photos come from it
			var lobby = new Uri(settings.Base);
			HTTP.Request.Redirect = u => u.IsLoopback || u.Host == lobby.Host ? u : new Uri(lobby, u.Host + u.PathAndQuery);
			AndroidDevice.PhotoBaseUrl = settings.Base + "static/vk/";

			var config = scene.Get<AppConfigManager>();
			foreach (var kv in settings.Fields())
			{
				var f = typeof(AppConfigManager).GetField(kv.Key) ?? throw new ArgumentException("AppConfigManager has no field " + kv.Key);
				f.SetValue(config, f.FieldType == typeof(string) ? kv.Value : Convert.ChangeType(kv.Value, f.FieldType));
			}

			// references between scene objects: a game-typed field gets the scene's object of that type
			foreach (var c in scene.Singletons.Values.Distinct().ToList())
				foreach (var f in Fields(c.GetType()))
					if (f.GetValue(c) == null && scene.Singletons.TryGetValue(f.FieldType, out var target))
						f.SetValue(c, target);

			// the round controls show and hide the joystick's object
			Set(scene.Get<RoundControls>(), "_joystick", scene.Get<JoystickManager>().gameObject);

			// the buttons' handlers: the table's, the nine smiles', each booster slot's own
			foreach (var kv in Bindings.Concat(Enumerable.Range(1, 9).Select(i =>
				         new KeyValuePair<string, string>("TalkButtonController/smile" + i, "TalkButtonController.OnSmile_" + i))))
			{
				var at = kv.Key.Split('.', '/');
				var to = kv.Value.Split('.');
				var owner = scene.Singletons[Types(at[0])[0]];
				var go = kv.Key.Contains('/') ? Child(owner.gameObject, at[1]) : ((Component)Get(owner, at[1])).gameObject;
				(go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick.Add(new EventDelegate((MonoBehaviour)scene.Singletons[Types(to[0])[0]], to[1]));
			}
			foreach (var slot in scene.Get<BonusSlotController>().Slots)
				slot.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(slot, "OnButtonClick"));

			// the kinds of model the factory's prefabs and the walls were given in the inspector
			foreach (var (prefab, kind) in new[] { ("MicrobePrefab", ModelType.Microbe), ("FoodPrefab", ModelType.Food),
				         ("SpikePrefab", ModelType.Spike), ("BonusPrefab", ModelType.Bonus), ("BulletPrefab", ModelType.Bullet) })
				((GameObject)Get(scene.Get<GameObjectFactory>(), prefab)).GetComponent<Model>().Type = kind;
			// the walls the collisions test against
			var walls = scene.Get<WallManager>();
			foreach (var w in new[] { walls._wallTop, walls._wallBot, walls._wallLeft, walls._wallRight }) w.GetComponent<Model>().Type = ModelType.Wall;
			Set(scene.Get<CollisionMng>(), "_wallModels", new[] { walls._wallTop, walls._wallBot, walls._wallLeft, walls._wallRight }
				.Select(w => w.GetComponent<Model>()).ToList());

			var app = Make(scene, "ApplicationManager", null, true).GetComponent<ApplicationManager>();
			Set(app, "uiManager", uiRootGo);
			Set(app, "managersInitializationList", managers);
			Set(app, "postManagersInitializationListMonobeh", behaviours);
			Set(app, "postManagersInitializationList", postObjects);
			return scene;
		}

		/// <summary>One prefab per window of UIWindowToPrefabMap, registered as "UI/&lt;resourceName&gt;".</summary>
		public static void RegisterWindowPrefabs()
		{
			foreach (var kv in new UIWindowToPrefabMap().UIPrefab)
			{
				var prefab = Engine.CreatePrefab(kv.Value.resourceName);
				AddWindow(prefab, kv.Key);
				Resources.Register("UI/" + kv.Value.resourceName, prefab);
			}
			// the inventory's tabs: one prefab per state
			var tabs = new List<InventoryWindow.TabInfo>();
			foreach (var (state, type) in new[] { (InventoryWindow.InventoryWindowShowState.Avatars, typeof(InventoryAvatarsTab)),
				(InventoryWindow.InventoryWindowShowState.Hats, typeof(HatInventoryWindowTab)),
				(InventoryWindow.InventoryWindowShowState.Ties, typeof(TiesInventoryWindowTab)),
				(InventoryWindow.InventoryWindowShowState.Boosters, typeof(InventoryBoostersTab)) })
			{
				var prefab = Engine.CreatePrefab(type.Name);
				Add(prefab, type);
				tabs.Add(new InventoryWindow.TabInfo { type = state, prefab = prefab });
			}
			Set(Resources.Load<GameObject>("UI/InventoryWindow").GetComponent<InventoryWindow>(), "tabs", tabs);
			// the name field shows what is typed in the label the window reads
			var names = Resources.Load<GameObject>("UI/UserNameWindow").GetComponent<UserNameWindow>();
			((UIInput)Get(names, "_input")).label = (UILabel)Get(names, "_labelName");
			// the lobby's booster slots, numbered from 0 as the code counts them
			var slots = (List<InventoryWindowSlotItem>)Get(Resources.Load<GameObject>("UI/StartGameWindow").GetComponent<StartGameWindow>(), "Slots");
			for (int i = 0; i < slots.Count; i++) slots[i].Index = i;
			// the tutorial's "Change" clip shows the new slide's text
			Resources.Load<GameObject>("UI/TutorialWindow").GetComponentsInChildren<TutorialDescController>(true)[0]
				.GetComponent<Animator>().events["Change"] = new List<string> { "UpdateDesc" };
			// a roulette slot's "Win" clip tells the slot it is done
			((GameObject)Get(Resources.Load<GameObject>("UI/RouletteWindow").GetComponent<RouletteWindow>(), "_slotPrefab"))
				.GetComponent<Animator>().events["Win"] = new List<string> { "OnAnimationDone" };
			// the in-game notice animates from a hidden window; its "HideWindow" clip ends by handing the window to
			// DisableDelayed, so a hide asked for through a show (hideSlowInternet) does not show it again
			var notice = Resources.Load<GameObject>("UI/InGameNotificationWindow");
			notice.AddComponent<Animator>().events["HideWindow"] = new List<string> { "DisableDelayed" };
			notice.transform.Find("Window").gameObject.SetActive(false);
		}

		/// <summary>
		/// Runs frames until done() holds (checked before each frame) or maxFrames have run; returns done().
		/// Sleeps sleepMs after each frame so answers from the servers' threads can arrive.
		/// </summary>
		public static bool RunUntil(Func<bool> done, int maxFrames, float dt = 1f / 30f, int sleepMs = 2)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
			{
				Engine.Frame(dt);
				if (sleepMs > 0) System.Threading.Thread.Sleep(sleepMs);
			}
			return done();
		}

		// a window: its "Window" child (shown and hidden by BaseWindow) holding the rest of its tree
		static void AddWindow(GameObject go, Type type)
		{
			var window = Child(go, "Window");
			Add(go, type);
			foreach (Transform t in go.transform.Cast<Transform>().ToList())
				if (t.gameObject != window) t.SetParent(window.transform, false);
		}

		// adds a component and fills what its object tree holds: prefabs, filled lists, own parts
		static Component Add(GameObject go, Type type)
		{
			if (typeof(BaseWindow).IsAssignableFrom(type) && go.GetComponent(type) == null && go.transform.Find("Window") == null)
			{
				AddWindow(go, type);
				return go.GetComponent(type);
			}
			var c = go.AddComponent(type);
			if (type.Assembly != GameAsm) return c;
			if (Carries.TryGetValue(type.Name, out var with))
				foreach (var t in Types(with)) if (go.GetComponent(t) == null) Add(go, t);
			if (Parts.TryGetValue(type.Name, out var extra))
			{
				var partGo = Child(go, extra.Split('+')[0]);
				foreach (var t in Types(extra)) Add(partGo, t);
			}
			foreach (var f in Fields(type, true))
			{
				string key = f.DeclaringType.Name + "." + f.Name;
				var ft = f.FieldType;
				// a serialized plain class is never null in a scene; an NGUI button is drawn by its own sprite
				if (f.GetValue(c) == null && ft.IsClass && ft.Assembly == GameAsm && ft.IsDefined(typeof(SerializableAttribute), false)
				    && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Plain(ft, go, f.Name));
				// art the scene refers to: a blank placeholder
				if (f.GetValue(c) == null && typeof(Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject))
					f.SetValue(c, Resources.Load(f.Name, ft));
				if (f.GetValue(c) is UIButton button && button.GetComponent<UISprite>() == null) button.gameObject.AddComponent<UISprite>();
				if (f.FieldType == typeof(GameObject) && f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					var prefab = Engine.CreatePrefab(f.Name);
					if (Carries.TryGetValue(key, out var comps))
						foreach (var t in Types(comps)) Add(prefab, t);
					Set(c, f.Name, prefab);
				}
				else if (Carries.TryGetValue(key, out var comps) && f.GetValue(c) is Object o)
				{
					var target = o as GameObject ?? ((Component)o).gameObject;
					foreach (var t in Types(comps)) if (target.GetComponent(t) == null) Add(target, t);
				}
				else if (Lists.TryGetValue(key, out var items))
				{
					var elem = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
					var values = new List<object>();
					foreach (var part in items.Split(','))
					{
						var p = part.Split('*');
						for (int i = 0, n = p.Length > 1 ? int.Parse(p[1]) : 1; i < n; i++)
						{
							var name = f.Name + values.Count;
							var t = p[0] == "" ? typeof(GameObject) : Types(p[0])[0];
							values.Add(t == typeof(GameObject) ? Child(go, name) : typeof(Component).IsAssignableFrom(t) ? Add(Child(go, name), t)
								: typeof(Object).IsAssignableFrom(t) ? Resources.Load(name, t) : Plain(t, go, name));
						}
					}
					var list = f.FieldType.IsArray ? (System.Collections.IList)Array.CreateInstance(elem, values.Count) : (System.Collections.IList)Activator.CreateInstance(f.FieldType);
					for (int i = 0; i < values.Count; i++)
						if (f.FieldType.IsArray) list[i] = values[i]; else list.Add(values[i]);
					f.SetValue(c, list);
				}
				else if (Parts.TryGetValue(key, out var part) && f.GetValue(c) == null)
					f.SetValue(c, Add(Child(go, f.Name), Types(part)[0]));
			}
			foreach (var kv in OwnBindings.Where(b => b.Key.StartsWith(type.Name + ".") || b.Key.StartsWith(type.Name + "/")))
			{
				var rest = kv.Key.Substring(type.Name.Length);
				var path = rest.Substring(1).Split('/');
				var at = rest[0] == '/' ? go : Obj(c, path[0]);
				var name = rest[0] == '/' ? path[0] : path.ElementAtOrDefault(1);
				if (name != null)
				{
					var child = go.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject ?? Child(at, name);
					child.transform.SetParent(at.transform, false);
					at = child;
				}
				(at.GetComponent<UIButton>() ?? at.AddComponent<UIButton>()).onClick.Add(new EventDelegate((MonoBehaviour)c, kv.Value));
			}
			foreach (var kv in Within.Where(b => b.Key.StartsWith(type.Name + ".")))
				Obj(c, kv.Key.Substring(type.Name.Length + 1)).transform.SetParent(Obj(c, kv.Value).transform, false);
			return c;
		}

		// a serialized plain class: its engine objects are parts of a child of go named after it; its GameObject
		// is that child itself, so hiding it hides the parts (a row and its labels)
		static object Plain(Type type, GameObject go, string name)
		{
			var o = Activator.CreateInstance(type);
			GameObject holder = null;
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == EngineAsm))
				{
					holder ??= Child(go, name);
					f.SetValue(o, f.FieldType == typeof(GameObject) ? holder : (object)Child(holder, f.Name).AddComponent(f.FieldType));
				}
			return o;
		}

		// an object with the components named in entry ("A+B"), kept in the scene's singletons
		static GameObject Make(Scene scene, string entry, GameObject parent, bool active)
		{
			var types = Types(entry);
			var go = parent == null ? Root(types[0].Name) : Child(parent, types[0].Name);
			go.SetActive(active);
			foreach (var t in types)
			{
				var c = go.GetComponent(t) ?? Add(go, t);
				if (t.Assembly == GameAsm) scene.Singletons[t] = c;
			}
			return go;
		}

		// types by name: the game's (global first, then in namespaces or nested), then the stand-ins'
		static readonly Dictionary<string, Type> named = new Dictionary<string, Type>();
		static Type[] Types(string names) => names.Split('+').Select(n => named.TryGetValue(n, out var t) ? t : named[n] = GameAsm.GetType(n)
			?? GameAsm.GetTypes().Concat(EngineAsm.GetTypes()).FirstOrDefault(x => x.Name == n) ?? throw new ArgumentException("no type " + n)).ToArray();

		// a root object, inactive until the caller activates it
		static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		// serialized fields of a game script: all of them, or those of the game's component types
		static IEnumerable<FieldInfo> Fields(Type type, bool all = false)
		{
			for (var t = type; t != null && t.Assembly == GameAsm; t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					if (all || (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == GameAsm)) yield return f;
				}
		}

		// a field's object: the GameObject, or the component's
		static GameObject Obj(Component c, string name) => Get(c, name) as GameObject ?? ((Component)Get(c, name)).gameObject;

		static object Get(Component c, string name)
		{
			for (var t = c.GetType(); t != null; t = t.BaseType)
				if (t.GetField(name, Declared) is FieldInfo f) return f.GetValue(c);
			throw new ArgumentException(c.GetType().Name + " has no field " + name);
		}

		// sets a serialized field, dropping the child object the engine made for it
		static void Set(Component c, string name, object value)
		{
			FieldInfo f = null;
			for (var t = c.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(name, Declared);
			var old = f.GetValue(c);
			var oldGo = old as GameObject ?? (old as Component)?.gameObject;
			if (oldGo != null && oldGo.name == name && oldGo.transform.parent == c.transform) Object.DestroyImmediate(oldGo);
			if (value is System.Collections.IList src && f.FieldType.IsGenericType)
			{
				var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
				foreach (var v in src) list.Add(v);
				value = list;
			}
			f.SetValue(c, value);
		}
	}
}
