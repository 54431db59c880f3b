// The start: plays BepInEx and the game. It opens the game on its splash screen with two
// controllers plugged in and the window focused, loads the plug-in as BepInEx does, then plays
// the commands read from standard input, one a line. Only wait plays frames.
using System;
using System.Globalization;
using System.Reflection;
using BepInEx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

InputSystem.AddDevice<Gamepad>();
InputSystem.AddDevice<Gamepad>();
Screens.OpenSplash();

// BepInEx adds each plug-in class of the plug-in's assembly to a GameObject.
foreach (Type type in typeof(CybeLix).Assembly.GetTypes())
{
    var info = type.GetCustomAttribute<BepInPlugin>();
    if (info == null || !type.IsSubclassOf(typeof(BaseUnityPlugin))) continue;
    Console.WriteLine("[BepInEx] Loading [" + info.Name + " " + info.Version + "]");
    new GameObject("BepInEx_Manager").AddComponent(type);
}

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1].Trim() : null;
    if (words[0] == "") continue;
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "wait":
            float seconds;
            if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("wait takes seconds"); break; }
            for (int i = (int)Math.Round(seconds / Player.Step); i > 0; i--) Player.Frame();
            break;
        case "focus":
            if (arg == "on" || arg == "off") Player.SetFocus(arg == "on");
            else Console.WriteLine("focus takes on or off");
            break;
        case "view":
            int n;
            if (int.TryParse(arg, out n) && n >= 1 && n <= Gamepad.all.Count) Player.PressView(Gamepad.all[n - 1]);
            else Console.WriteLine("no controller " + arg);
            break;
        case "reset": Screens.ResetInput(); break;
        case "host": Screens.OpenHost(arg ?? "HOST GAME"); break;
        case "back": Screens.CloseHost(); break;
        case "click":
            // As a player pressing A on the button.
            Button hit = Array.Find(UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None), b => b.isActiveAndEnabled && LabelOf(b).text == arg);
            if (hit == null) Console.WriteLine("no button " + arg);
            else hit.onClick.Invoke();
            break;
        case "show":
            // The open menus as a player sees them, top to bottom.
            foreach (LayoutGroup menu in UnityEngine.Object.FindObjectsByType<LayoutGroup>(FindObjectsSortMode.None))
                foreach (Transform item in menu.transform)
                {
                    Button b = item.GetComponent<Button>();
                    if (b == null || !b.isActiveAndEnabled) continue;
                    LayoutElement size = item.GetComponent<LayoutElement>();
                    Console.WriteLine(Label(b) + " | font " + LabelOf(b).fontSize + " | colour " + item.GetComponent<Image>().color
                        + " | scale " + item.localScale + " | height " + (size == null ? "-" : size.preferredHeight.ToString(CultureInfo.InvariantCulture))
                        + " | up " + Label(b.navigation.selectOnUp) + " | down " + Label(b.navigation.selectOnDown));
                }
            break;
        default: Console.WriteLine("unknown command: " + words[0]); break;
    }
}

static Text LabelOf(Selectable s) { return s.GetComponentsInChildren<Text>(true)[0]; }

static string Label(Selectable s) { return s == null ? "-" : LabelOf(s).text; }
