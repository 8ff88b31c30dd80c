// Host: plays Unity's part for the game, and no more. It lays out what the BootStrap scene holds
// (the object "Global" with Init, its localHelper set to the LocalEditorHelper prefab, and its child
// "UI"), puts the boot redirect (Scene_Prefab) in every other scene, runs the Unity stand-in's player
// loop in simulated time, and hands the game the player's input and the physics contacts.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ETModel;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// One host per run. Boot builds it and loads the first scene, Execute plays each input line
    /// and advances simulated frames, and Quit ends the run.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// The host's own replies go here: the show listing, the no-contact and no-method notes,
        /// and unknown commands.
        /// </summary>
        public TextWriter Out = Console.Out;

        /// <summary>
        /// Loaded once in Boot and given to the Init of every BootStrap scene, so a later reload of
        /// BootStrap reuses it.
        /// </summary>
        GameObject localHelperPrefab;

        public static GameHost Boot(string startScene = "BootStrap")
        {
            GameHost host = new GameHost();
            // The game's assembly is loaded before any scene, as Unity does.
            typeof(Init).Assembly.GetTypes();
            // Addressables operations finish only on a later frame, so frames are pumped until the
            // prefab is in hand. It must exist before the first BootStrap scene hands it to Init.
            var handle = Addressables.LoadAssetAsync<GameObject>("LocalEditorHelper");
            while (!handle.IsDone)
            {
                Engine.Frame();
            }
            host.localHelperPrefab = handle.Result;
            // Subscribed before LoadScene so that the start scene's own load is not missed.
            SceneManager.sceneLoaded += host.OnSceneLoaded;
            SceneManager.LoadScene(startScene);
            return host;
        }

        public void Stop()
        {
            // After this, scenes that load get neither Global nor Scene_Prefab.
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != "BootStrap")
            {
                // Every other scene holds the boot redirect.
                new GameObject("Scene_Prefab").AddComponent<Scene_Prefab>();
                return;
            }
            // As a scene is deserialized: fields first, then Awake once the object is active.
            GameObject global = new GameObject("Global");
            global.SetActive(false);
            Init init = global.AddComponent<Init>();
            // localHelper is private, so it is set by reflection. It gets the prefab's component
            // itself, not an instance of it. If the field is renamed, GetField gives null and this
            // line throws.
            typeof(Init).GetField("localHelper", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(init, localHelperPrefab.GetComponent<LocalEditorHelper>());
            // UI is made while Global is still inactive, so it already exists when Init's Awake
            // runs.
            new GameObject("UI").transform.SetParent(global.transform);
            global.SetActive(true);
        }

        /// <summary>Runs one line of input; false once the line asks to quit.</summary>
        public bool Execute(string line)
        {
            // A null separator splits on any whitespace, so "  key   Space " gives ["key",
            // "Space"].
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    // "wait" runs 1 frame, "wait 30" runs 30 frames, and "wait 0.5s" runs half a
                    // simulated second. The invariant culture keeps the '.' decimal point whatever
                    // the machine's locale.
                    string amount = words.Length > 1 ? words[1] : "1";
                    if (amount.EndsWith("s"))
                    {
                        Engine.RunSeconds(float.Parse(amount.TrimEnd('s'), System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Engine.RunFrames(int.Parse(amount));
                    }
                    break;
                case "key":
                    // Case is ignored, so "space" gives KeyCode.Space. An unknown name or a
                    // missing word throws, and Program prints the message and goes on to the next
                    // line.
                    KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                    // A frame runs between press and release, so the game sees the key down on one
                    // frame and up on the next.
                    Engine.PressKey(key);
                    Engine.Frame();
                    Engine.ReleaseKey(key);
                    Engine.Frame();
                    break;
                case "keydown":
                    Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    Engine.Frame();
                    break;
                case "keyup":
                    Engine.ReleaseKey(Enum.Parse<KeyCode>(words[1], true));
                    Engine.Frame();
                    break;
                case "click":
                    // Find throws when nothing matches, so no pointer event is sent and no frame
                    // runs.
                    PointerInput.Click(Find(words[1]));
                    Engine.Frame();
                    break;
                case "down":
                    PointerInput.Down(Find(words[1]));
                    Engine.Frame();
                    break;
                case "up":
                    PointerInput.Up(Find(words[1]));
                    Engine.Frame();
                    break;
                case "collide":
                case "trigger":
                    GameObject a = Find(words[1]);
                    GameObject b = Find(words[2]);
                    bool touched = words[0].ToLowerInvariant() == "collide" ? Physics2D.DeliverCollision(a, b) : Physics2D.DeliverTrigger(a, b);
                    // No frame runs when nothing was delivered.
                    if (!touched)
                    {
                        Out.WriteLine($"host: no contact, {words[1]} or {words[2]} has no enabled collider");
                        break;
                    }
                    Engine.Frame();
                    break;
                case "button":
                    // An inspector button ([Button]), pressed as in the editor: button <object> <method>
                    GameObject go = Find(words[1]);
                    bool pressed = false;
                    // Every component that has a method of that name gets it called, non-public
                    // ones included. An overloaded name throws AmbiguousMatchException, and a
                    // method with parameters throws on Invoke(null).
                    foreach (MonoBehaviour mono in go.GetComponents<MonoBehaviour>())
                    {
                        MethodInfo method = mono.GetType().GetMethod(words[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        method?.Invoke(mono, null);
                        pressed |= method != null;
                    }
                    if (!pressed)
                    {
                        Out.WriteLine($"host: no component of {words[1]} has a method {words[2]}");
                    }
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    return false;
                default:
                    Out.WriteLine($"unknown command: {line}");
                    break;
            }
            return true;
        }

        /// <summary>An active object by path ("Global/UI"), by name, or by tag.</summary>
        public static GameObject Find(string name)
        {
            // Only a name containing '/' is tried as a path. Everything else, and a path that
            // misses, is matched against names and tags, and with duplicates the first one
            // FindObjectsOfType returns wins.
            GameObject go = name.Contains('/') ? GameObject.Find(name) : null;
            go = go ?? Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name || g.tag == name);
            if (go == null)
            {
                throw new ArgumentException($"no active object named or tagged {name}");
            }
            return go;
        }

        void Show()
        {
            // Prints, for example, "-- frame 120, 2.00s, timeScale 1".
            Out.WriteLine($"-- frame {Time.frameCount}, {Time.time:0.00}s, timeScale {Time.timeScale}");
            foreach (Text text in Object.FindObjectsOfType<Text>())
            {
                // Disabled or empty texts are skipped, and newlines become spaces so each text
                // stays on one output line.
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    Out.WriteLine($"text {text.name}: {text.text.Replace("\n", " ")}");
                }
            }
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                Vector3 p = collider.transform.position;
                Out.WriteLine($"object {collider.name} [{collider.tag}] at ({p.x:0.0}, {p.y:0.0})");
            }
        }

        public void Quit()
        {
            Engine.Quit();
            Stop();
        }
    }
}
