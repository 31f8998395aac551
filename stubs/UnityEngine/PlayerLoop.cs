// Stand-in for the Unity engine's player loop: loads the scene built in code, runs frames at
// 1/60 s and takes typed commands in place of touches (swipe, click, type, wait, pause, resume,
// screen, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Raised by Reset so that the other stand-ins clear their static state too.</summary>
        public static event Action Resetting;

        /// <summary>Drops the scene and every static state, for a new scene in the same process.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.time = 0f;
            Input.Reset();
            PlayerPrefs.Unload();
            Social.Active = new SocialPlatforms.Local();
            Resetting?.Invoke();
        }

        /// <summary>Wakes the scene built so far and runs its first frame.</summary>
        public static void Load()
        {
            Engine.Load();
            Frame();
        }

        public static void Frame()
        {
            Engine.Frame();
        }

        /// <summary>Loads the scene, then runs commands until quit or the end of input.</summary>
        public static void Run(TextReader input)
        {
            Load();
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                Execute(line);
            }
            Quit();
        }

        /// <summary>Sends OnApplicationQuit to every object.</summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
        }

        public static void Execute(string line)
        {
            var args = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
            {
                return;
            }
            try
            {
                switch (args[0])
                {
                    case "swipe":
                        Swipe(F(args[1]), F(args[2]), F(args[3]), F(args[4]), args.Length > 5 ? int.Parse(args[5]) : 10);
                        break;
                    case "click":
                        Click(args[1], args.Length > 2 ? int.Parse(args[2]) : 1);
                        break;
                    case "type":
                        TypeText(args[1], string.Join(" ", args.Skip(2)));
                        break;
                    case "wait":
                        for (int i = (int)Math.Round(F(args[1]) * 60); i > 0; i--)
                        {
                            Frame();
                        }
                        break;
                    case "pause":
                    case "resume":
                        Engine.Broadcast("OnApplicationPause", args[0] == "pause");
                        Frame();
                        break;
                    case "screen":
                        Output.Write(Screenshot());
                        break;
                    default:
                        Output.WriteLine("Error: unknown command " + args[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Output.WriteLine("Error: bad arguments for " + args[0]);
            }
        }

        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static void Swipe(float x0, float y0, float x1, float y1, int frames)
        {
            Input.mousePosition = new Vector3(x0, y0, 0);
            Input.SetButton(true);
            Frame();
            for (int i = 1; i <= frames; i++)
            {
                float t = i / (float)frames;
                Input.mousePosition = new Vector3(x0 + (x1 - x0) * t, y0 + (y1 - y0) * t, 0);
                Frame();
            }
            Input.SetButton(false);
            Frame();
        }

        static GameObject Find(string name, int nth)
        {
            foreach (var go in Engine.AllObjects(false))
            {
                bool clickable = go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null || go.GetComponent<InputField>() != null;
                var label = clickable ? go.GetComponentInChildren<Text>() : null;
                if ((go.name == name || (label != null && label.text == name)) && --nth == 0)
                {
                    return go;
                }
            }
            Output.WriteLine("Error: nothing active is named " + name);
            return null;
        }

        static void Click(string name, int nth)
        {
            var go = Find(name, nth);
            if (go == null)
            {
                return;
            }
            var data = new PointerEventData { position = Input.mousePosition };
            foreach (var c in go.GetComponents<IPointerDownHandler>())
            {
                Engine.Guard(() => c.OnPointerDown(data));
            }
            foreach (var c in go.GetComponents<IPointerUpHandler>())
            {
                Engine.Guard(() => c.OnPointerUp(data));
            }
            // A click here calls the down and up handlers and then invokes Button.onClick or flips
            // Toggle.isOn directly; in Unity a tap goes through the EventSystem, which also raises
            // IPointerClickHandler and does nothing for a Button or Toggle that is not
            // interactable.
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null)
            {
                Engine.Guard(() => button.onClick.Invoke());
            }
            else if (toggle != null)
            {
                Engine.Guard(() => toggle.isOn = !toggle.isOn);
            }
            Frame();
        }

        static void TypeText(string name, string text)
        {
            var field = Find(name, 1)?.GetComponent<InputField>();
            if (field == null)
            {
                Output.WriteLine("Error: " + name + " takes no text");
                return;
            }
            field.text = text;
            Engine.Guard(() => field.onEndEdit.Invoke(text));
            Frame();
        }

        /// <summary>A line per active object that shows something, named by its path.</summary>
        public static string Screenshot()
        {
            var sb = new StringBuilder();
            foreach (var go in Engine.AllObjects(false))
            {
                var parts = new List<string>();
                foreach (var c in go.components)
                {
                    if (c is Behaviour b && !b.enabled)
                    {
                        continue;
                    }
                    switch (c)
                    {
                        case Text t:
                            parts.Add("\"" + t.text.Replace("\n", "\\n") + "\"");
                            break;
                        case InputField f:
                            parts.Add("\"" + f.text + "\"");
                            break;
                        case Image i:
                            parts.Add(string.Format(CultureInfo.InvariantCulture, "fill={0:0.###}", i.fillAmount));
                            break;
                        case Toggle t:
                            parts.Add(t.isOn ? "[x]" : "[ ]");
                            break;
                        case Animator a when a.parameters.Count + a.triggers.Count > 0:
                            parts.Add(string.Join(" ", a.parameters.Select(p => p.Key + "=" + p.Value).Concat(a.triggers.Select(t => t + "!"))));
                            break;
                        case Camera cam:
                            parts.Add(string.Format(CultureInfo.InvariantCulture, "camera size={0:0.##} bg={1}", cam.orthographicSize, cam.backgroundColor));
                            break;
                        case SpriteRenderer r when r.sprite != null:
                            parts.Add("sprite=" + r.sprite.name);
                            break;
                        case SpriteMask m when m.sprite != null:
                            parts.Add(string.Format(CultureInfo.InvariantCulture, "dirty={0:0.0}% at x={1:0.##}", DirtyShare(m.sprite) * 100, m.transform.position.x));
                            break;
                    }
                }
                if (parts.Count > 0)
                {
                    sb.Append(PathOf(go)).Append(": ").AppendLine(string.Join("; ", parts));
                }
            }
            return sb.ToString();
        }

        /// <summary>The share of a mask's pixels that are still opaque (dirty).</summary>
        static float DirtyShare(Sprite mask)
        {
            var pixels = mask.texture.GetPixels32();
            return pixels.Count(p => p.a > 0) / (float)pixels.Length;
        }

        static string PathOf(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
