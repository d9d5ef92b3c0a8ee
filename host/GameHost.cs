// The start: does the Unity player's part. It gives the engine stand-in the scene table, loads the opening scene,
// runs frames, and turns typed commands into what a player's taps would do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        // The scenes are not written: each builds the root objects that the game's code looks for.
        public static void SetupScenes()
        {
            Player.scenes["Opening"] = () => new GameObject("OpeningController").AddComponent<OpeningController>();
            Player.scenes["Landing"] = () =>
            {
                new GameObject("Canvas").AddComponent<Canvas>();
                new GameObject("LandingScene").AddComponent<LandingScene>();
            };
            Player.scenes["Loading"] = () => new GameObject("LoadingScene").AddComponent<LoadingScene>();
            Player.scenes["Main"] = () => BuildMap<MainScene>("MainScene", "Drop", "Rotate", "Cancel", "FillAll", "Store");
            Player.scenes["FriendMain"] = () => BuildMap<FriendMainScene>("FriendMainScene");
        }

        // A restaurant scene: the camera, the map root and its iso world, the tram and the car, and the page on the canvas,
        // with the edit toolbar's buttons that EditButton collects at its Awake.
        static void BuildMap<T>(string name, params string[] editButtons) where T : MainPage
        {
            new GameObject("Main Camera").AddComponent<Camera>().orthographic = true;
            new GameObject("IsoWorld").AddComponent<IsoTools.IsoWorld>();
            new GameObject("Map");
            new GameObject("IsoWorld").AddComponent<IsoTools.IsoWorld>();
            new GameObject("tram").AddComponent<AnimationCallback>();
            new GameObject("car").AddComponent<AnimationCallback>();
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            GameObject page = new GameObject(name);
            page.transform.SetParent(canvas.transform, false);
            if (editButtons.Length > 0)
            {
                GameObject content = new GameObject("PageContent"), toolbar = new GameObject("EditButton");
                content.transform.SetParent(page.transform, false);
                toolbar.transform.SetParent(content.transform, false);
                foreach (string button in editButtons) new GameObject(button).AddComponent<Button>().transform.SetParent(toolbar.transform, false);
                toolbar.AddComponent<EditButton>();
            }
            page.AddComponent<T>();
        }

        public void Start()
        {
            SetupScenes();
            SceneManager.LoadScene("Opening");
        }

        public void Frames(int n)
        {
            Player.Frames(n);
        }

        // Presses the named button of the topmost open popup or page (or of the scene's own page), through the handler
        // that the prefab wires to it. "name" may be a path below the page, and "index" picks among rows with that name.
        public string Click(string name, int index = 0)
        {
            // "Tutorial": a tap on the tutorial overlay, which its prefab wires to TutorialNext(), while its panel takes taps.
            if (name == "Tutorial")
            {
                TutorialPanel panel = Live<TutorialPanel>().FirstOrDefault(p => p.gameObject.activeInHierarchy);
                if (panel == null || !panel.GetComponent<Button>().interactable) return "no tutorial panel takes taps";
                panel.TutorialNext();
                return panel.GetType().Name + ".TutorialNext()";
            }
            string covered = Covered(name, false);
            if (covered != null) return covered;
            Component target = TopTarget();
            // "Object/Button": a button of a live object outside the pages (a lucky draw's result card on the main page).
            Transform named = name.Contains('/') ? Live<Transform>().FirstOrDefault(t => t.name == name.Split('/')[0] && t.gameObject.activeInHierarchy) : null;
            if (named != null && (target == null || !named.IsChildOf(target.transform))) { target = named; name = name.Substring(name.IndexOf('/') + 1); }
            if (target == null) return "nothing open";
            // A part that takes the pointer's click itself (an icon, a row without a Button) gets it directly.
            IPointerClickHandler part = FindAll(target.transform, name).SelectMany(t => t.GetComponents<Component>()).OfType<IPointerClickHandler>()
                .Where(c => c.GetType().Assembly == typeof(MainScene).Assembly).Skip(index).FirstOrDefault();
            if (part != null) { part.OnPointerClick(new PointerEventData(EventSystem.current)); return part.GetType().Name + ".OnPointerClick(" + name + ")"; }
            string buttonName = name.Substring(name.LastIndexOf('/') + 1);
            Button button = FindAll(target.transform, name).Select(t => t.GetComponent<Button>()).Where(b => b != null).Skip(index).FirstOrDefault();
            // A button the game has hidden takes no press.
            if (button == null && FindAll(target.transform, name, true).Any()) return name + " is hidden";
            Component handlerOwner = null;
            MethodInfo handler = null;
            if (button != null)
            {
                for (Transform t = button.transform; t != null && handler == null; t = t.parent)
                    foreach (Component c in t.GetComponents<Component>())
                        if ((handler = Handler(c, buttonName, true)) != null) { handlerOwner = c; break; }
            }
            else
            {
                // The prefab had the button: it sits on the part whose handler knows its name, else where the path puts it.
                foreach (Component c in target.GetComponentsInChildren<Component>())
                    if ((handler = Handler(c, buttonName, true)) != null) { handlerOwner = c; break; }
                Transform holder = name.Contains("/") ? FindAll(target.transform, name.Substring(0, name.LastIndexOf('/'))).Skip(index).FirstOrDefault() : null;
                Transform parent = handlerOwner != null ? handlerOwner.transform : holder ?? target.transform;
                GameObject go = new GameObject(buttonName);
                go.transform.SetParent(parent, false);
                button = go.AddComponent<Button>();
            }
            if (handler == null)
            {
                for (Transform t = button.transform; t != null && handler == null; t = t.parent)
                    foreach (Component c in t.GetComponents<Component>())
                        if ((handler = Handler(c, buttonName, false)) != null) { handlerOwner = c; break; }
            }
            if (handler == null) return "no handler for " + name;
            if (!button.IsInteractable()) return name + " is not interactable";
            // A row under its shown lock overlay (a recipe or a supplier item above the player's level): the overlay takes the touch.
            for (Transform t = button.transform; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c.GetType().GetField("lockContent")?.GetValue(c) is Component overlay && overlay != null && overlay.gameObject.activeInHierarchy) return name + " is locked";
            handler.Invoke(handlerOwner, handler.GetParameters().Length == 0 ? null : new object[] { button });
            // The press was a touch, now ended: InputController keeps "a button was pressed during this touch" until then, and
            // sees the finger lift on the next frame (ending a drag the press began, as the tutorial's held furniture).
            foreach (InputController input in Live<InputController>()) input.isClickingButton = false;
            Input.SimulateTouch(0, TouchPhase.Ended, Vector2.zero, Vector2.zero);
            return handlerOwner.GetType().Name + "." + handler.Name + "(" + buttonName + ")";
        }

        // A tap on a map object: a touch on its screen position, released on the next frame. A unit is named as `show`
        // lists it, "Unit(Clone)#N", and the name stays on that unit while it is on the map.
        public string Tap(string name, int index = 0)
        {
            int number;
            GameObject go = name.StartsWith("Unit(Clone)#") && int.TryParse(name.Substring(12), out number) ? units.ElementAtOrDefault(number - 1)
                : Live<Transform>().Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.gameObject).Skip(index).FirstOrDefault();
            if (go == null || !go.activeInHierarchy) return "no " + name;
            string covered = Covered(name, true);
            if (covered != null) return covered;
            IsoTools.IsoObject iso = go.GetComponentsInChildren<IsoTools.IsoObject>().FirstOrDefault();
            if (iso == null && go.GetComponentInParent<Canvas>() != null)
            {
                // A button on the canvas over the map (a CollectItem): the tap presses it, through the OnClick() its prefab wires.
                Component ui = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Assembly == typeof(MainScene).Assembly && c.GetType().GetMethod("OnClick", System.Type.EmptyTypes) != null);
                if (ui == null) return "no handler for " + name;
                ui.GetType().GetMethod("OnClick", System.Type.EmptyTypes).Invoke(ui, null);
                Player.Frame();
                return "tapped " + name;
            }
            Camera camera = Camera.main;
            IsoGameObject isoGameObject = go.GetComponent<IsoGameObject>();
            if (isoGameObject != null && isoGameObject.mainIsoObj != null) iso = isoGameObject.mainIsoObj;
            Vector3 at = iso == null ? go.transform.position : (Vector3)iso.isoWorld.IsoToScreen(iso.position + new Vector3(0.5f, 0.5f, 0f));
            // A unit with a tip or a drop is touched on the icon over its head, where its collider stands.
            IsoTools.Physics.IsoBoxCollider box = go.GetComponents<IsoTools.Physics.IsoBoxCollider>().FirstOrDefault();
            IsoTools.IsoObject unitIso = go.GetComponentInParent<IsoTools.IsoObject>();
            if (box != null && unitIso != null && box.size != Vector3.zero) at = IsoTools.IsoWorld.GetWorld().IsoToScreen(unitIso.position + box.offset);
            Vector3 screen = camera.WorldToScreenPoint(at);
            Input.SimulateTouch(0, TouchPhase.Began, screen, Vector2.zero);
            Player.Frame();
            Input.SimulateTouch(0, TouchPhase.Ended, screen, Vector2.zero);
            Player.Frame();
            return "tapped " + name;
        }

        // A tap on the screen itself (the intro video): a press at its centre, released on the next frame.
        public string TapScreen()
        {
            Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Input.SimulateMouseDown(centre);
            Player.Frame();
            Input.SimulateMouseUp(centre);
            Player.Frame();
            return "tapped the screen";
        }

        // Typing into the named input field of the topmost popup or page, then leaving it (its end of edit).
        public string Type(string name, string text)
        {
            string covered = Covered(name, false);
            if (covered != null) return covered;
            Component target = TopTarget();
            InputField field = target == null ? null : FindAll(target.transform, name).Select(t => t.GetComponent<InputField>()).FirstOrDefault(f => f != null);
            if (field == null) return "no input field " + name;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return "typed into " + name;
        }

        // A drag on a map object: a touch on the middle of its top, held still until the game picks the object up (a long
        // press, or at once in edit mode), moved until the ground under the finger is dx, dy iso cells on, and released.
        public string Drag(string name, float dx, float dy, int index = 0)
        {
            IsoGameObject iso = Live<IsoGameObject>().Where(o => o.name == name && o.gameObject.activeInHierarchy && o.mainIsoObj != null).Skip(index).FirstOrDefault();
            if (iso == null) return "no " + name;
            string covered = Covered(name, true);
            if (covered != null) return covered;
            IsoTools.IsoObject box = iso.mainIsoObj;
            float top = box.positionZ + box.sizeZ;
            Vector3 middle = new Vector3(box.positionX + box.sizeX / 2, box.positionY + box.sizeY / 2, 0);
            Vector2 start = Camera.main.WorldToScreenPoint(IsoTools.IsoWorld.GetWorld().IsoToScreen(middle + new Vector3(0, 0, top)));
            Vector2 end = Camera.main.WorldToScreenPoint(IsoTools.IsoWorld.GetWorld().IsoToScreen(middle + new Vector3(dx, dy, 0)));
            Input.SimulateTouch(0, TouchPhase.Began, start, Vector2.zero);
            Player.Frame();
            for (int i = 0; i < 40; i++)
            {
                Input.SimulateTouch(0, TouchPhase.Stationary, start, Vector2.zero);
                Player.Frame();
            }
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.SimulateTouch(0, TouchPhase.Moved, Vector2.Lerp(start, end, (float)i / steps), (end - start) / steps);
                Player.Frame();
            }
            Input.SimulateTouch(0, TouchPhase.Ended, end, Vector2.zero);
            Player.Frame();
            return "dragged " + name;
        }

        // A swipe across the named part (a carousel) of the topmost popup or page: begin, a move by dx, end.
        public string Swipe(string name, int dx)
        {
            string covered = Covered(name, false);
            if (covered != null) return covered;
            Component target = TopTarget();
            Transform part = target == null ? null : FindAll(target.transform, name).FirstOrDefault(t => t.GetComponents<Component>().OfType<IDragHandler>().Any());
            if (part == null) return "no " + name;
            foreach (Component c in part.GetComponents<Component>())
            {
                (c as IBeginDragHandler)?.OnBeginDrag(new PointerEventData(EventSystem.current));
                (c as IDragHandler)?.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(dx, 0) });
                (c as IEndDragHandler)?.OnEndDrag(new PointerEventData(EventSystem.current));
            }
            return "swiped " + name;
        }

        // The open scene, popups and pages with their visible texts, and the player's counters.
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
            UserData user = Singleton<GameDataManager>.Instance.userData;
            if (user != null)
                sb.AppendLine("player: " + user.name + " level " + user.level + ", coins " + user.coin + ", gems " + user.realCoin + ", exp " + user.exp);
            // The units showing an icon over their heads (a tip, a drop, a question: their collect item, with the collider that
            // takes its tap), each with the tap that reaches it, numbered once and for as long as it is on the map.
            FieldInfo collectItem = typeof(Unit).GetField("collectItem", BindingFlags.NonPublic | BindingFlags.Instance);
            string icons = string.Join(", ", Live<Unit>().Where(u => u.name == "Unit(Clone)" && u.gameObject.activeInHierarchy && u.GetComponents<IsoTools.Physics.IsoBoxCollider>().Length > 0
                && (collectItem.GetValue(u) as CollectItem) != null).Select(u =>
                {
                    if (!units.Contains(u.gameObject)) units.Add(u.gameObject);
                    return u.GetType().Name + " (tap Unit(Clone)#" + (units.IndexOf(u.gameObject) + 1) + ")";
                }));
            if (icons.Length > 0) sb.AppendLine("icons: " + icons);
            MainPage main = Singleton<PageManager>.Instance.currMainPage;
            List<Component> open = new List<Component>();
            if (main != null) open.Add(main);
            if (main != null) open.AddRange(main.subPageList.Where(p => p != null).Cast<Component>());
            open.AddRange(PageManager.popupList.Where(p => p != null).Cast<Component>());
            if (main == null) open.AddRange(Live<LandingScene>().Cast<Component>());
            foreach (Component page in open)
            {
                string texts = string.Join(" | ", page.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text));
                sb.AppendLine(page.GetType().Name + (texts.Length > 0 ? ": " + texts : ""));
            }
            foreach (TutorialPanel tutorial in Live<TutorialPanel>().Where(t => t.gameObject.activeInHierarchy))
                sb.AppendLine(tutorial.GetType().Name + ": " + string.Join(" | ", tutorial.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text)));
            return sb.ToString().TrimEnd();
        }

        // The units that `show` has listed, numbered from 1 in the order it first listed them.
        readonly List<GameObject> units = new List<GameObject>();

        // What takes the touch before it reaches the named part: a tutorial panel that takes taps covers the whole screen,
        // and over the map ("map"), an open popup or page.
        static string Covered(string name, bool map)
        {
            TutorialPanel tutorial = Live<TutorialPanel>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.GetComponent<Button>().interactable);
            if (tutorial != null) return "the tutorial overlay (" + tutorial.GetType().Name + ") takes the touch: " + name + " isn't reached";
            Component top = map ? TopTarget() : null;
            if (top != null && top != Singleton<PageManager>.Instance.currMainPage) return top.GetType().Name + " is open over the map: the touch doesn't reach " + name;
            return null;
        }

        // What a tap would reach: the topmost popup, else the open sub page, else the scene's page.
        static Component TopTarget()
        {
            PopupPage popup = PageManager.popupList.LastOrDefault(p => p != null && p.gameObject.activeInHierarchy);
            if (popup != null) return popup;
            MainPage main = Singleton<PageManager>.Instance.currMainPage;
            if (main != null)
            {
                SubPage sub = main.subPageList.LastOrDefault(p => p != null && p.gameObject.activeInHierarchy);
                return sub != null ? (Component)sub : main;
            }
            return Live<LandingScene>().FirstOrDefault();
        }

        static IEnumerable<T> Live<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }

        // The shown objects at the path below root, or with "hidden" the ones the game has hidden.
        static IEnumerable<Transform> FindAll(Transform root, string path, bool hidden = false)
        {
            string[] parts = path.Split('/');
            foreach (Transform t in root.gameObject.GetComponentsInChildren<Transform>(hidden))
            {
                if (t.gameObject.activeInHierarchy == hidden || t.name != parts[parts.Length - 1]) continue;
                Transform p = t;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    p = p.parent;
                    match = p != null && p.name == parts[i];
                }
                if (match) yield return t;
            }
        }

        // The game's button handlers: public methods taking a Button. With "named", only one whose code names the button
        // (a switch on button.name); otherwise the one a prefab wires by default (a popup's closing OutputButtonClick, a
        // page's PageBtnClick, a row's only handler, or a row's OnButtonClick() without the button).
        static MethodInfo Handler(Component c, string buttonName, bool named)
        {
            if (c.GetType().Assembly != typeof(MainScene).Assembly) return null;
            List<MethodInfo> methods = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(Button)).ToList();
            if (named) return methods.FirstOrDefault(m => NamesString(m, buttonName)) ?? ClickMethod(c, buttonName);
            if (c is PopupPage) return methods.FirstOrDefault(m => m.Name == "OutputButtonClick");
            if (c is Page) return methods.FirstOrDefault(m => m.Name == "PageBtnClick");
            if (methods.Count == 1) return methods[0];
            // A row whose button the prefab wires to its own parameterless click method (FurnitureItem.OnButtonClicked).
            List<MethodInfo> clicks = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && m.Name.StartsWith("On") && m.Name.Contains("Click")).ToList();
            return methods.Count == 0 && clicks.Count == 1 ? clicks[0] : null;
        }

        // A handler without parameters that the prefab wires to the button: "ButtonFreeSpin" -> OnSpinButtonClick(), "Banner" -> OnBannerClick().
        static MethodInfo ClickMethod(Component c, string buttonName)
        {
            string stem = buttonName.StartsWith("Button") ? buttonName.Substring(6) : buttonName;
            return c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0
                && System.Text.RegularExpressions.Regex.Match(m.Name, "^On(\\w+?)(Button)?Click$") is var x && x.Success && stem.EndsWith(x.Groups[1].Value));
        }

        // A tap on a toggle: it flips, and the handler that the prefab wires to its change (a public method taking a Toggle)
        // gets it. A toggle the page does not hold is made, off, beside that handler.
        public string Toggle(string name)
        {
            string covered = Covered(name, false);
            if (covered != null) return covered;
            Component target = TopTarget();
            if (target == null) return "nothing open";
            Func<Component, MethodInfo> handlerOf = c => c.GetType().Assembly != typeof(MainScene).Assembly ? null : c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(Toggle));
            Component owner = target.GetComponentsInChildren<Component>().FirstOrDefault(c => handlerOf(c) != null);
            if (owner == null) return "no handler for " + name;
            Toggle toggle = FindAll(target.transform, name).Select(t => t.GetComponents<Toggle>().FirstOrDefault()).FirstOrDefault(t => t != null);
            if (toggle == null)
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                toggle = go.AddComponent<Toggle>();
                toggle.isOn = false;
            }
            toggle.isOn = !toggle.isOn;
            handlerOf(owner).Invoke(owner, new object[] { toggle });
            return owner.GetType().Name + "." + handlerOf(owner).Name + "(" + name + ")";
        }

        // Whether the method or one it overrides loads the string (ldstr, 0x72, with a user-string token 0x70xxxxxx), or
        // the part after "Button" (a handler that tests button.name.Contains("Hire")).
        static bool NamesString(MethodInfo m, string s)
        {
            for (MethodInfo b = m; b != null; b = b.GetBaseDefinition() == b ? null : BaseOf(b))
            {
                byte[] il = b.GetMethodBody() != null ? b.GetMethodBody().GetILAsByteArray() : null;
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    if (il[i] != 0x72 || il[i + 4] != 0x70) continue;
                    try { string named = b.Module.ResolveString(BitConverter.ToInt32(il, i + 1)); if (named == s || "Button" + named == s) return true; } catch (ArgumentException) { }
                }
            }
            return false;
        }

        static MethodInfo BaseOf(MethodInfo m)
        {
            Type t = m.DeclaringType.BaseType;
            return t == null ? null : t.GetMethod(m.Name, BindingFlags.Public | BindingFlags.Instance, null, m.GetParameters().Select(p => p.ParameterType).ToArray(), null);
        }
    }
}
