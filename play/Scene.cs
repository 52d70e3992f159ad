// The host's part of a Unity build: the first scene and the prefabs that ResoucesLoader and Game load, made of the game's own components with blank placeholders for art.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Play
{
	public static class Scene
	{
		const int MaxDepth = 6;
		static readonly Type[] gameTypes = typeof(Game).Assembly.GetTypes().Where(Own).ToArray();

		static bool Own(Type t) => t.Namespace == null || t.Namespace == "Teltavex";

		// Resets the host, points the data folder at dataPath and registers the prefabs; then either the
		// first scene (editLevel 0) or placeholder level editLevel opened in edit mode.
		public static void Build(string dataPath, int editLevel = 0)
		{
			Host.Reset();
			Host.fixedStep = Commands.Stay;
			Application.persistentDataPath = dataPath;
			Application.isEditor = editLevel > 0;
			Application.isPlaying = editLevel == 0;
			Globals.appState = AppState.unknown;
			Game.gameState = GameState.NoGame;
			Game.currentLevelNumber = -1;
			if (editLevel > 0)
			{
				GameObject lv = Level(editLevel);
				Resources.Register(lv.name, lv);
				Object.Instantiate(lv).name = lv.name;
				return;
			}
			GameAnalyticsSDK.GameAnalytics.RegisterSettingsPrefab();
			Register(Root("Audio", typeof(AudioSource), typeof(Audio)));
			Register(Root("Economy", typeof(Economy)));
			Register(Root("SpriteManager", typeof(SpriteManager)));
			Register(Root("ScreenshotUI", typeof(ShareScreenshot)));
			Register(UI());
			Register(GameRoot());
			for (int n = 1; n <= Globals.levelsCount; n++)
			{
				string name = "Level." + n.ToString("00");
				Resources.Register("LevelPrefabs/" + name + "/" + name, Level(n));
			}

			GameObject loader = new GameObject("ResoucesLoader");
			loader.SetActive(false);
			Add(loader, typeof(ResoucesLoader));
			Fill(loader, loader.GetComponent<ResoucesLoader>(), 0);
			new GameObject("MainManager", typeof(TouchHandler));
			new GameObject("EventSystem", typeof(EventSystem));
			EventSystem.raycast = Under;
			loader.SetActive(true);
		}

		static void Register(GameObject g) => Resources.Register(g.name, g);

		// What a finger drags, in place of the raycasters: the map's scroll area while the map takes
		// touches and no dialog is open.
		static GameObject Under(Vector2 p)
		{
			ScrollLevels sl = Object.FindObjectOfType<ScrollLevels>();
			if (sl == null || !sl.canvasGroup.blocksRaycasts || Object.FindObjectsOfType<GenericDialog>().Any(Commands.IsDialog)) return null;
			return sl.scrollController.gameObject;
		}

		static GameObject Root(string name, params Type[] types)
		{
			GameObject g = new GameObject(name);
			g.SetActive(false);
			foreach (Type t in types) Add(g, t);
			foreach (Component c in g.GetComponents<Component>()) Fill(g, c, 0);
			return g;
		}

		public static GameObject Child(Transform parent, string name, params Type[] types)
		{
			GameObject g = new GameObject(name);
			if (parent is RectTransform || types.Any(IsUI)) g.AddComponent<RectTransform>();
			if (parent != null) g.transform.SetParent(parent, false);
			foreach (Type t in types) Add(g, t);
			if (g.GetComponent<MeshRenderer>() is MeshRenderer r) r.sharedMaterial = new Material((Shader)null);
			return g;
		}

		static bool IsUI(Type t) => t.Namespace == "UnityEngine.UI" || typeof(GenericDialog).IsAssignableFrom(t) || t == typeof(RectTransform);

		static Component Add(GameObject g, Type t)
		{
			if (IsUI(t)) g.AddComponent<RectTransform>();
			if (typeof(GenericDialog).IsAssignableFrom(t) && g.GetComponent<CanvasGroup>() == null) g.AddComponent<CanvasGroup>();
			if (typeof(Selectable).IsAssignableFrom(t) && g.GetComponent<Image>() == null) { g.AddComponent<Image>(); g.AddComponent<CanvasGroup>(); }
			return g.GetComponent(t) ?? g.AddComponent(t);
		}

		// Every unset serialized reference of c gets a blank part (recursively, up to MaxDepth); a part
		// of the game's own kind that an ancestor already carries is referenced instead.
		public static void Fill(GameObject root, Component c, int depth)
		{
			for (Type b = c.GetType(); b != null && (Own(b) || b.Namespace == "UnityEngine.UI"); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly) continue;
					Type t = f.FieldType;
					if (t.IsArray && Ref(t.GetElementType()))
					{
						var a = f.GetValue(c) as Array;
						int n = Len(c, f.Name, a);
						Array r = Array.CreateInstance(t.GetElementType(), n);
						for (int i = 0; i < n; i++)
							r.SetValue(a != null && i < a.Length && a.GetValue(i) as Object != null ? a.GetValue(i) : Make(t.GetElementType(), root, c.transform, f.Name + " " + i, depth, false), i);
						f.SetValue(c, r);
					}
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					{
						if (f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(t));
					}
					else if (Ref(t) && f.GetValue(c) as Object == null)
						f.SetValue(c, f.Name == "rectTransform" || f.Name == "myTransform" ? c.transform : Make(Kind(t, f.Name), root, c.transform, f.Name, depth, true));
				}
		}

		static bool Ref(Type t) => typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && t != typeof(RemoteControl);

		static int Len(Component c, string field, Array a)
		{
			if (a != null && (a.Length > 0 || c is Arena)) return a.Length;
			if (c is DialogHelp) return 4;
			if (field == "titlePoints" || field == "points") return 5;
			if (c is ScrollLevels) return 4;
			return 1;
		}

		// The concrete kind for a field: the game class named like the field (dialogNoWildcards ->
		// DialogNoWildcards) when it fits the declared type; a plain one for an abstract type.
		static Type Kind(Type t, string field)
		{
			string n = char.ToUpper(field[0]) + field.Substring(1);
			if (n.EndsWith("New")) n = n.Substring(0, n.Length - 3);
			Type k = gameTypes.FirstOrDefault(x => x.Name == n && t.IsAssignableFrom(x) && !x.IsAbstract);
			if (k != null) return k;
			if (t == typeof(Graphic) || t == typeof(MaskableGraphic)) return typeof(Image);
			if (t == typeof(Selectable)) return typeof(Button);
			if (t == typeof(Collider)) return typeof(BoxCollider);
			if (t == typeof(Renderer)) return typeof(MeshRenderer);
			return t;
		}

		static Object Make(Type t, GameObject root, Transform parent, string name, int depth, bool share)
		{
			if (t == typeof(GameObject))
			{
				GameObject g = Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer));
				if (name.ToLower().Contains("particle")) g.AddComponent<ParticleSystem>();
				return g;
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (share && Own(t))
					for (Transform p = parent; p != null; p = p.parent)
						if (p.GetComponent(t) is Component s) return s;
				if (depth >= MaxDepth) return null;
				GameObject g = Child(parent, name);
				Component c = t == typeof(Transform) ? g.transform : Add(g, t);
				// Dialogs and bubbles are saved at alpha 0, so their Start hides them; the notifications
				// button and the notification rows are saved shown, each row with its notification.
				if (c is GenericDialog && !(c is ButtonNotifications || c is NotificationItem)) g.GetComponent<CanvasGroup>().alpha = 0;
				if (c is NotificationItem n) n.notificationName = name == "notificationLives" ? NotificationsManager.NotificationName.DailyReward : Enum.Parse<NotificationsManager.NotificationName>(name.Substring(12));
				Fill(root, c, depth + 1);
				return c;
			}
			return Blank(t);
		}

		public static Object Blank(Type t)
		{
			if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
			ConstructorInfo k = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			if (t.IsAbstract || k == null) return null;
			return (Object)k.Invoke(k.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
		}

		// "UI": the canvas with UserInterface, its dialogs and displays, and the map of arenas (the
		// tutorial arena, one per six levels, the cross-promotion banner and the one still to come),
		// each level arena with six level slots.
		static GameObject UI()
		{
			GameObject ui = new GameObject("UI");
			ui.SetActive(false);
			ui.AddComponent<RectTransform>();
			ui.AddComponent<Canvas>();
			var u = ui.AddComponent<UserInterface>();
			var map = Child(ui.transform, "ScrollLevels", typeof(ScrollLevels), typeof(CanvasGroup));
			var sl = map.GetComponent<ScrollLevels>();
			sl.canvasGroup = map.GetComponent<CanvasGroup>();
			sl.scrollController = Child(map.transform, "Scroll", typeof(ScrollRect), typeof(ScrollRectController)).GetComponent<ScrollRectController>();
			// A screen-wide viewport over a content row that holds the arenas side by side, a screen wide each.
			var sr = sl.scrollController.scrollRect = sl.scrollController.GetComponent<ScrollRect>();
			sr.viewport = (RectTransform)sr.transform;
			sr.viewport.pivot = new Vector2(0, 0.5f);
			sr.viewport.sizeDelta = new Vector2(Screen.width, Screen.height);
			int count = Globals.levelsCount / 6;
			sr.content = (RectTransform)Child(sr.viewport, "Content").transform;
			sr.content.pivot = sr.viewport.pivot;
			sr.content.sizeDelta = new Vector2((count + 3) * Screen.width, Screen.height);
			sl.arenas = new Arena[count + 3];
			for (int a = 0; a <= count + 2; a++)
			{
				Type t = a == 0 ? typeof(ArenaTutorial) : a <= count ? typeof(ArenaLevel) : a == count + 1 ? typeof(ArenaCrossPromo) : typeof(ArenaSoon);
				var arena = sl.arenas[a] = (Arena)Child(sr.content, "Arena", t).GetComponent(t);
				((RectTransform)arena.transform).sizeDelta = sr.viewport.sizeDelta;
				((RectTransform)arena.transform).anchoredPosition = new Vector2((a + 0.5f) * Screen.width, 0);
				arena.arenaNumber = a;
				if (arena is ArenaLevel al) al.CanShowSpecialOffer = true;
				int slots = a == 0 || a == count + 1 ? 0 : 6;
				arena.levelsBg = new Image[slots]; arena.levelsPoints = new Image[slots]; arena.levelsWildcards = new Image[slots];
				arena.levelsTitle = new Text[slots]; arena.levelsButton = new ButtonLevel[slots];
				for (int i = 0; i < slots; i++)
				{
					Transform s = Child(arena.transform, "level " + i).transform;
					arena.levelsBg[i] = Child(s, "bg", typeof(Image)).GetComponent<Image>();
					arena.levelsPoints[i] = Child(s, "points", typeof(Image)).GetComponent<Image>();
					arena.levelsWildcards[i] = Child(s, "wildcard", typeof(Image)).GetComponent<Image>();
					arena.levelsTitle[i] = Child(s, "label", typeof(Text)).GetComponent<Text>();
					arena.levelsButton[i] = Child(s, "button", typeof(ButtonLevel), typeof(Button)).GetComponent<ButtonLevel>();
				}
			}
			u.scrollLevels = sl;
			foreach (Component c in ui.GetComponentsInChildren<Component>(true)) Fill(ui, c, 0);
			// The map's layers move with the content.
			foreach (RectTransform l in sl.layers) l.SetParent(sr.content, false);
			// The plain locked-arena dialog has none of the special discount's parts, by which DialogLockedArena tells its variants apart.
			u.dialogLockedArena.textPercentOffSpecial = u.dialogLockedArena.textPriceUnlockArenasSpecial = u.dialogLockedArena.textOfferCountdown = null;
			return ui;
		}

		// "_GAME_": Game, the ball, its giro, the timer, the camera that orbits the ball, and the run
		// recorder and player.
		static GameObject GameRoot()
		{
			GameObject g = new GameObject("_GAME_");
			g.SetActive(false);
			g.AddComponent<Game>();
			GameObject ball = Child(g.transform, "Ball", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(BallBehaviour));
			Child(g.transform, "BallGiro", typeof(BallGiro));
			Child(g.transform, "GameTimeKeeper", typeof(GameTimeKeeper));
			Child(g.transform, "Z Camera", typeof(Camera), typeof(OrbitCamera)).GetComponent<OrbitCamera>().target = ball;
			Child(g.transform, "GameRecorder", typeof(GameRecorder));
			Child(g.transform, "GameRecorderPlayer", typeof(GameRecorderPlayer));
			foreach (Component c in g.GetComponentsInChildren<Component>(true)) Fill(g, c, 0);
			return g;
		}

		// Placeholder level n: start and finish pads, a checkpoint, a trampoline, a wall and a propeller, along
		// the z axis; levels 2 to 6 hold besides four of the other level parts each, with the pieces that they read.
		public static GameObject Level(int n)
		{
			GameObject lv = new GameObject("Level." + n.ToString("00"));
			lv.SetActive(false);
			lv.AddComponent<LevelController>();
			Transform t = lv.transform;
			Child(t, "Floor", typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer)).transform.localScale = new Vector3(6, 0.25f, 40);
			Child(t, "Level Start", typeof(LevelStart), typeof(ControllerLevelStart));
			GameObject fin = Child(t, "Level Finish", typeof(LevelEnd), typeof(ControllerLevelEnd));
			fin.transform.localPosition = new Vector3(0, 0, 20 + n % 5);
			Child(fin.transform, "Gate", typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(LevelGateTrigger)).GetComponent<BoxCollider>().isTrigger = true;
			GameObject cp = Child(t, "CheckPoint", typeof(ControllerCheckPoint));
			cp.transform.localPosition = new Vector3(0, 0, 10);
			var cc = cp.GetComponent<ControllerCheckPoint>();
			cc.checkPointNumber = 1;
			GameObject box = Child(cp.transform, "Trigger", typeof(BoxCollider), typeof(CheckPointOnContact));
			box.GetComponent<BoxCollider>().isTrigger = true;
			cc.triggerBox = box;
			cc.spawnPoint = Child(cp.transform, "Spawn", typeof(ControllerCheckPointSpawn));
			GameObject sp = Root("CheckPoint Spawn", typeof(ControllerCheckPointSpawn));
			Resources.Register("Editor/" + sp.name, cc.controllerSpawnPrefab = sp);
			GameObject tr = Child(t, "Trampoline", typeof(ControllerTrampoline));
			tr.transform.localPosition = new Vector3(2, 0, 5);
			tr.GetComponent<ControllerTrampoline>().trampoline = Child(tr.transform, "Trampoline Trigger", typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource), typeof(Trampoline)).GetComponent<Trampoline>();
			tr.GetComponent<ControllerTrampoline>().trampoline.GetComponent<BoxCollider>().isTrigger = true;
			Child(t, "Wall", typeof(ControllerWall)).transform.localPosition = new Vector3(-3, 0, 8);
			GameObject pr = Child(t, "Propeller", typeof(ControllerPropeller));
			pr.transform.localPosition = new Vector3(0, 1.5f, 15);
			pr.GetComponent<ControllerPropeller>().propellerHub = Child(pr.transform, "Hub", typeof(Rigidbody));
			switch (n)
			{
				case 2:
					GameObject ro = Part(t, "Roller", -1.5f, 3, typeof(ControllerRoller));
					Piece(ro, "roller", false, typeof(Rigidbody));
					Piece(ro, "nutFront", false, typeof(SphereCollider));
					Piece(ro, "nutBack", false, typeof(SphereCollider));
					// The ramp's model has two material slots, which the level's merge packs one by one.
					GameObject rp = Piece(Part(t, "Ramp", 1.5f, 12, typeof(ControllerRamp)), "ramp");
					rp.GetComponent<MeshFilter>().sharedMesh = new Mesh { subMeshCount = 2 };
					rp.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
					Piece(Part(t, "Conveyor", 0, 7, typeof(ControllerConveyor)), "conveyor");
					Piece(Part(t, "Conveyor Slope", 0, 18, typeof(ControllerConveyorSlope)), "conveyor");
					break;
				case 3:
					Piece(Part(t, "Pipe", -1.5f, 3, typeof(ControllerPipe)), "pipe");
					foreach (GameObject pc in new[] { Part(t, "Pipe Corner", 1.5f, 12, typeof(ControllerPipeCorner)), Part(t, "Pipe Slope", -1.5f, 12, typeof(ControllerPipeSlope)) })
						foreach (string f in new[] { "cub", "prisma1", "prisma2", "prisma3", "prisma4" }) Piece(pc, f);
					Piece(Part(t, "Platform Temporary", 0, 7, typeof(ControllerPlatformTemporary)), "cub", false, typeof(PlatformTemporary));
					break;
				case 4:
					Piece(Part(t, "Push Box", -1.5f, 3, typeof(ControllerPushBox)), "box", false, typeof(Rigidbody));
					GameObject ball = Root("Bullet Ball", Solid(typeof(SphereCollider), typeof(BulletBall)));
					Resources.Register("Editor/" + ball.name, ball);
					Part(t, "Bullet Ball Spawner", 2.5f, 12, typeof(ControllerBulletBallSpawner)).GetComponent<ControllerBulletBallSpawner>().bulletBall = ball;
					GameObject b2 = Part(t, "Bullet Ball Spawner 2", -2.5f, 12, typeof(ControllerBulletBallSpawner2));
					b2.GetComponent<ControllerBulletBallSpawner2>().bulletBall = ball;
					// Its portals sit at the ends of its 10 units' range, where the editor places them.
					Piece(b2, "spawner").transform.localPosition = new Vector3(0, 0, -4.5f);
					Piece(b2, "receiver").transform.localPosition = new Vector3(0, 0, 4.5f);
					GameObject rb = Root("Rolling Ball", Solid(typeof(SphereCollider), typeof(Rigidbody), typeof(RollingBall)));
					Resources.Register("Editor/" + rb.name, rb);
					Part(t, "Rolling Ball Spawner", 0, 18, typeof(ControllerRollingBallSpawner)).GetComponent<ControllerRollingBallSpawner>().rollingBall = rb;
					break;
				case 5:
					GameObject cv = Part(t, "Camera View", 0, 3, typeof(ControllerCameraView));
					cv.transform.localEulerAngles = new Vector3(0, 90, 0);
					cv.GetComponent<ControllerCameraView>().viewType = CameraHorizontalFollowMode.fix;
					Piece(cv, "cube", true);
					GameObject ci = Part(t, "Checkpoint Instant", 0, 7, typeof(ControllerCheckpointInstant));
					ci.GetComponent<ControllerCheckpointInstant>().checkPointNumber = 2;
					Piece(ci, "checkpointTrigger", true, typeof(CheckpointInstant));
					GameObject fa = Part(t, "Level Finish Activator", -1.5f, 12, typeof(ControllerLevelFinishActivator));
					// Its button hears the ball, whose layer is Default.
					var a = Piece(fa, "activator", true, typeof(LevelFinishActivator)).GetComponent<LevelFinishActivator>();
					a.interactionLayer = 1;
					a.buttonBody = Piece(fa, "buttonBody");
					Part(t, "Ball Spawn Point", 1.5f, 12, typeof(ControllerBallSpawnPoint));
					break;
				case 6:
					Part(t, "Platform Mobile", -1.5f, 3, Solid(typeof(Rigidbody), typeof(PlatformMobile))).GetComponent<PlatformMobile>().finishPositionOffset = new Vector3(3, 0, 0);
					Part(t, "Platform Hinge", 0, 7, Solid(typeof(PlatformHinge)));
					Part(t, "Platform Balance", 1.5f, 12, Solid(typeof(Rigidbody), typeof(PlatformBalance))).GetComponent<PlatformBalance>().autoMovement = true;
					Part(t, "Obstacle", -1.5f, 12, Solid(typeof(Rigidbody), typeof(Obstacle)));
					break;
			}
			foreach (Component c in lv.GetComponentsInChildren<Component>(true)) Fill(lv, c, 0);
			// The spawners' bake clears the link of the handle that the editor saves beside them.
			foreach (ControllerGeneric c in lv.GetComponentsInChildren<ControllerGeneric>(true).Where(c => c is ControllerRollingBallSpawner || c is ControllerBulletBallSpawner2))
			{
				GameObject h = GameObject.CreatePrimitive(PrimitiveType.Cube);
				h.name = "RC " + c.name;
				h.transform.SetParent(t, false);
				h.transform.localPosition = c.transform.localPosition;
				(c.remoteControl = h.AddComponent<RemoteControl>()).controller = c.gameObject;
			}
			return lv;
		}

		// A blank mesh with the given components, and a box collider unless they hold a collider.
		static Type[] Solid(params Type[] types) => new[] { typeof(MeshFilter), typeof(MeshRenderer) }.Concat(types.Any(typeof(Collider).IsAssignableFrom) ? types : types.Prepend(typeof(BoxCollider))).ToArray();

		// A level part at (x, 0, z).
		static GameObject Part(Transform t, string name, float x, float z, params Type[] types)
		{
			GameObject g = Child(t, name, types);
			g.transform.localPosition = new Vector3(x, 0, z);
			return g;
		}

		// The piece that a part's field names: a blank box (a trigger box if trigger) set on the field.
		static GameObject Piece(GameObject part, string field, bool trigger = false, params Type[] types)
		{
			GameObject g = Child(part.transform, field, Solid(types));
			g.GetComponent<Collider>().isTrigger = trigger;
			Component c = part.GetComponent<ControllerGeneric>();
			FieldInfo f = c.GetType().GetField(field);
			f.SetValue(c, f.FieldType == typeof(GameObject) ? g : g.GetComponent(f.FieldType));
			return g;
		}
	}
}
