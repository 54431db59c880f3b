using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Makes a modded Janus game comfortable for a living room full of people playing with
/// controllers instead of the keyboard.
///
///  1. Unity only reports controller buttons while its game window has OS focus. The
///     Input System is told to ignore focus, and this is applied again whenever it's reset.
///
///  2. The game opens on a splash screen. We call its own method to move on from it.
///
///  3. Pressing View on any controller asks the lobby to send an invite.
///
///  4. An "INVITE FRIENDS" button is also added to the host game screen, right before HOST
///     GAME, and larger than HOST GAME. It is made from a copy of HOST GAME's own button,
///     with everything stripped that would make it do anything but invite. Its colours and
///     scale are taken from HOST GAME's normal state.
/// </summary>
[BepInPlugin("janus.padfocus", "Janus pads without focus", "1.0.0")]
public class CybeLix : BaseUnityPlugin
{
    private bool splashSkipped;
    private bool focusBroken;
    private bool viewBroken;
    private bool buttonBroken;

    private void Awake()
    {
        // Without this the player stops updating while unfocused, and Update would never see the
        // View press that IgnoreFocus lets through.
        Application.runInBackground = true;
        Apply();
    }

    // Runs every frame. Apply does nothing once the input settings are the way we want
    // them, the splash is only looked for until it has been dealt with, and the invite
    // button is only looked for twice a second until it has been added.
    private void Update()
    {
        // Called every frame so that if the input settings are replaced or reset, IgnoreFocus is
        // set again on the next frame.
        Guard("focus", ref focusBroken, Apply);
        // splashSkipped doubles as the error flag, so an exception in SkipSplash also stops all
        // further attempts.
        if (!splashSkipped) Guard("splash", ref splashSkipped, SkipSplash);
        Guard("View invite", ref viewBroken, delegate
        {
            foreach (Gamepad pad in Gamepad.all)
            {
                // The break means one invite per frame, even if both players press View together.
                if (pad.selectButton.wasPressedThisFrame) { Invite("View pressed"); break; }
            }
        });
        Guard("invite button", ref buttonBroken, delegate
        {
            JanusInviteButton.Tick(delegate { Invite("INVITE FRIENDS button"); });
        });
    }

    // Every one of these reads values and methods that aren't part of the game's original
    // source, so they may break when the game updates. If one fails it's turned off and
    // the player is told in the log file - it can never throw and get in the way of the
    // round being played.
    private static void Guard(string what, ref bool broken, Action f)
    {
        if (broken) return;
        try { f(); }
        catch (Exception e)
        {
            broken = true;
            Debug.LogWarning("[Janus] " + what + " disabled after an error (game update?): " + e);
        }
    }

    // Calls the lobby's own InviteFriend method.
    private static void Invite(string why)
    {
        Type lobby = Type.GetType("LobbyManager, Assembly-CSharp");
        UnityEngine.Object manager = lobby == null ? null : UnityEngine.Object.FindAnyObjectByType(lobby);
        // GetMethod throws if InviteFriend is overloaded, and Invoke with null throws if it takes
        // parameters. Either error reaches the caller's Guard or the click handler.
        MethodInfo invite = lobby == null ? null : lobby.GetMethod("InviteFriend",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (manager == null || invite == null)
        {
            Debug.Log("[Janus] " + why + ": no LobbyManager to invite from");
            return;
        }
        Debug.Log("[Janus] " + why + ": inviting the other players");
        invite.Invoke(manager, null);
    }

    private void SkipSplash()
    {
        Type splash = Type.GetType("OfflineSplashCoinFlip, Assembly-CSharp");
        if (splash == null) { splashSkipped = true; return; }
        UnityEngine.Object screen = UnityEngine.Object.FindAnyObjectByType(splash);
        // If the splash screen hasn't shown up within the first minute it isn't coming,
        // so only answer if it actually does.
        if (screen == null)
        {
            // Real time since start, which keeps counting when the time scale is zero.
            if (Time.realtimeSinceStartup > 60f) splashSkipped = true;
            return;
        }

        MethodInfo next = splash.GetMethod("LoadNextScene", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (next == null) { splashSkipped = true; return; }

        next.Invoke(screen, null);
        // Set only after the call; if Invoke throws, Guard sets it anyway through the ref.
        splashSkipped = true;
        Debug.Log("[Janus] skipped the FEELING LUCKY? start screen");
    }

    // ────────────────────────────────────────────────────────────────────────
    // Controller input that keeps working when the window isn't focused
    // ────────────────────────────────────────────────────────────────────────

    private static void Apply()
    {
        InputSettings settings = InputSystem.settings;
        // This early return is what keeps the per-frame call cheap once the setting is in place.
        if (settings == null || settings.backgroundBehavior == InputSettings.BackgroundBehavior.IgnoreFocus) return;

        settings.backgroundBehavior = InputSettings.BackgroundBehavior.IgnoreFocus;

        // Make sure pads that are already plugged in are enabled as well, in case they
        // were disabled while the window wasn't focused.
        foreach (InputDevice device in InputSystem.devices)
        {
            // Only gamepads are turned back on. Other devices are left as they are.
            if (device is Gamepad && !device.enabled) InputSystem.EnableDevice(device);
        }

        Debug.Log("[Janus] Input System: backgroundBehavior = IgnoreFocus");
    }
}

/// <summary>
/// The "INVITE FRIENDS" button, added to the host game screen above the words HOST GAME.
/// </summary>
internal static class JanusInviteButton
{
    private const string ObjectName = "JanusInviteFriends";
    /// <summary>
    /// Kept lower case with a single space because it is compared with the output of Normalize.
    /// </summary>
    private const string HostLabel = "host game";

    // How much larger than Host Game the copy's layout and font are made.
    private const float SizeFactor = 1.8f;

    // Anything attached to a copy of the host button behaves exactly like the thing it's a
    // copy of. The invite button only wants to do one thing, so only the game's own UI
    // feedback and Unity's components are kept, with their events cleared where they
    // would call something else.
    private static readonly HashSet<string> KeepNamespaces = new HashSet<string>
    {
        "UnityEngine", "UnityEngine.UI", "TMPro",
    };

    private static readonly HashSet<string> KeepGameTypes = new HashSet<string>
    {
        "UIButtonFeedback", "SFXGenericUIButtonComponent", "UIImportance",
        "MoreMountains.Tools.MMOnPointer", "MoreMountains.Tools.ShaderController",
    };

    // Events whose calls all go to one of these, on the copy itself, are kept.
    private static readonly HashSet<string> SafeEventTargets = new HashSet<string>
    {
        "UIButtonFeedback",
    };

    private static bool disabled;
    private static float nextTry;
    private static GameObject made;
    private static bool dumped;
    /// <summary>
    /// Read once, when the class is first used, so the variable has to be set before the game
    /// starts. Only the exact value "1" turns the dump on.
    /// </summary>
    private static readonly bool dumpTree = Environment.GetEnvironmentVariable("JANUS_UI_TREE") == "1";

    private static void Log(string msg) { Debug.Log("[Janus] invite button: " + msg); }

    public static void Tick(Action invite)
    {
        // made compares equal to null under Unity's == once it is destroyed, so when the screen is
        // unloaded the button is built again next time.
        if (disabled || made != null) return;
        if (Time.unscaledTime < nextTry) return;
        // Unscaled time, so a paused time scale doesn't stop the retries. nextTry starts at zero,
        // so the first call tries at once.
        nextTry = Time.unscaledTime + 0.5f;
        try
        {
            made = TryAdd(invite);
        }
        catch (Exception e)
        {
            disabled = true;
            Log("disabled after an error (game update?): " + e);
        }
    }

    private static GameObject TryAdd(Action invite)
    {
        Type type = Type.GetType("InviteFriendsButton, Assembly-CSharp");
        if (type == null)
        {
            disabled = true;
            Log("no InviteFriendsButton type, not added");
            return null;
        }
        // The type exists but isn't loaded yet, so this isn't the host screen. Try again in half a
        // second without turning anything off.
        if (UnityEngine.Object.FindAnyObjectByType(type) == null) return null;

        // The single active button labelled Host Game.
        Button host = null;
        foreach (Button b in UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None))
        {
            // Inactive or hidden menus are ignored, and so is our own copy on a later visit.
            if (!b.isActiveAndEnabled || b.name == ObjectName) continue;
            if (FindLabel(b.gameObject, HostLabel) == null) continue;
            // With two candidates there is no telling which is meant, so it stops for good rather
            // than guess.
            if (host != null) { Log("two Host Game buttons, not added"); disabled = true; return null; }
            host = b;
        }
        if (host == null) return null;

        RectTransform parent = host.transform.parent as RectTransform;
        if (parent == null || parent.GetComponent<LayoutGroup>() == null)
        {
            // The copy only works where the game already keeps its buttons in a menu layout.
            disabled = true;
            Log("Host Game isn't in a menu layout (game update?), not added");
            return null;
        }
        if (dumpTree && !dumped)
        {
            dumped = true;
            // The grandparent is dumped where there is one, so the layout's neighbours show up
            // too. The dump happens only once.
            Dump(parent.parent != null ? parent.parent : parent);
        }

        // A copy already in the layout is adopted, so Tick stops without adding a second one.
        Transform existing = parent.Find(ObjectName);
        if (existing != null) return existing.gameObject;

        // Built under an inactive holder so nothing is seen or enabled until the copy has
        // been cleaned up and finished.
        GameObject holder = new GameObject("JanusInviteHolder");
        // The holder is inactive before anything is put under it, so the copy is never active in
        // the hierarchy: its components get no Awake or OnEnable while they are still being
        // stripped.
        holder.SetActive(false);
        GameObject copy = null;
        try
        {
            copy = UnityEngine.Object.Instantiate(host.gameObject, holder.transform, false);
            copy.name = ObjectName;

            // The normal colours and scale are read from the host button's feedback.
            ResetLooks(host.gameObject, copy);
            if (!Clean(copy)) { UnityEngine.Object.Destroy(copy); return Fail(); }

            Button button = copy.GetComponent<Button>();
            Component label = FindLabel(copy, HostLabel);
            if (button == null || label == null) { UnityEngine.Object.Destroy(copy); return Fail(); }

            // A new event rather than RemoveAllListeners, because RemoveAllListeners leaves the
            // persistent calls copied from Host Game in place.
            button.onClick = new Button.ButtonClickedEvent();
            button.onClick.AddListener(delegate
            {
                // Errors from the invite are logged here so a click never throws into Unity's
                // event system.
                try { invite(); } catch (Exception e) { Log("invite failed: " + e); }
            });

            // Rich-text tags are left out as Normalize leaves them out (an unclosed one runs to the end),
            // so their lower-case names don't count.
            string text = System.Text.RegularExpressions.Regex.Replace(GetText(label), "<[^>]*>?", "");
            // The casing of Host Game's label is followed: "HOST GAME" gives "INVITE FRIENDS",
            // "Host game" gives "Invite friends".
            SetText(label, text == text.ToUpperInvariant() ? "INVITE FRIENDS" : "Invite friends");
            ScaleFont(label);
            RaiseImportance(copy, host);

            foreach (LayoutElement le in copy.GetComponentsInChildren<LayoutElement>(true))
            {
                ScaleLayout(le);
            }

            // Reparenting under the active layout is what first activates the copy, so this must
            // come after cleaning. Passing false keeps its local layout values.
            copy.transform.SetParent(parent, false);
            // Right before Host Game.
            copy.transform.SetSiblingIndex(host.transform.GetSiblingIndex());

            LinkNavigation(button, host);

            Log("added above Host Game");
            return copy;
        }
        catch
        {
            if (copy != null) UnityEngine.Object.Destroy(copy);
            throw;
        }
        finally
        {
            // On success the copy has already been moved out, so only the empty holder goes. On
            // failure this also takes any leftover copy with it.
            UnityEngine.Object.Destroy(holder);
        }
    }

    private static GameObject Fail()
    {
        disabled = true;
        Log("the Host Game button looks different (game update?), not added");
        return null;
    }

    /// <summary>Removes every component that isn't allowed, and empties the events of the
    /// ones that are, apart from those that only call the copy's own feedback.</summary>
    private static bool Clean(GameObject copy)
    {
        // Up to four passes, in case some components can only be removed after others.
        for (int pass = 0; pass < 4; pass++)
        {
            Component[] components = copy.GetComponentsInChildren<Component>(true);
            bool removedAny = false;
            // Walks backwards so later components, which often depend on earlier ones, go first.
            for (int i = components.Length - 1; i >= 0; i--)
            {
                Component c = components[i];
                if (c != null && !Allowed(c))
                {
                    // DestroyImmediate, because Destroy is deferred and the next pass and the
                    // check below would still see the component.
                    UnityEngine.Object.DestroyImmediate(c);
                    removedAny = true;
                }
            }
            if (!removedAny) break;
        }

        foreach (Component c in copy.GetComponentsInChildren<Component>(true))
        {
            // A destroyed component compares equal to null under Unity's == and is skipped.
            if (c == null) continue;
            // Something that survived all passes means the copy would still carry behaviour that
            // isn't wanted, so the whole copy is given up.
            if (!Allowed(c)) { Log("couldn't remove " + c.GetType().FullName + " from the copy"); return false; }
            // Button.onClick isn't cleared by this, it is replaced in TryAdd.
            if (c is Button || c is Transform) continue;
            ClearEvents(c, copy.transform);
        }
        return true;
    }

    private static bool Allowed(Component c)
    {
        if (c is Transform) return true;
        // EventTrigger is never kept, though it is in a kept namespace.
        if (c is UnityEngine.EventSystems.EventTrigger) return false;
        Type t = c.GetType();
        // Namespaces must match exactly, not by prefix: a type in UnityEngine.EventSystems is not
        // kept by the "UnityEngine" entry.
        return KeepGameTypes.Contains(t.FullName) || (t.Namespace != null && KeepNamespaces.Contains(t.Namespace));
    }

    /// <summary>
    /// Replaces every UnityEvent field with an empty one, except those whose calls all go
    /// to UIButtonFeedback on the copy itself. The copy's events are its own, so changing
    /// them here can't change how Host Game behaves.
    /// </summary>
    private static void ClearEvents(Component c, Transform copy)
    {
        // Private fields of base classes only show up when each type is asked with DeclaredOnly,
        // hence the walk up the chain.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                var ev = f.GetValue(c) as UnityEngine.Events.UnityEventBase;
                if (ev == null || SafeEvent(ev, copy)) continue;

                ConstructorInfo fresh = f.FieldType.GetConstructor(Type.EmptyTypes);
                // The exception leaves TryAdd, and Tick then turns the button off for good.
                if (fresh == null) throw new Exception("can't empty " + t.FullName + "." + f.Name);
                f.SetValue(c, fresh.Invoke(null));
            }
        }
    }

    private static bool SafeEvent(UnityEngine.Events.UnityEventBase ev, Transform copy)
    {
        // Only persistent calls are looked at. An event with none counts as safe and is kept as it
        // is.
        for (int i = 0; i < ev.GetPersistentEventCount(); i++)
        {
            var target = ev.GetPersistentTarget(i) as Component;
            // IsChildOf is also true for the copy's root itself.
            if (target == null || !SafeEventTargets.Contains(target.GetType().FullName)
                || !target.transform.IsChildOf(copy)) return false;
        }
        return true;
    }

    // ────────────────────────────────────────────────────────────────────────
    // Normal colours and scale
    // ────────────────────────────────────────────────────────────────────────

    /// <summary>Puts the copy's parts back to the base colours the host button's feedback
    /// keeps, and their scale to its base scale.</summary>
    private static void ResetLooks(GameObject host, GameObject copy)
    {
        Type fb = Type.GetType("UIButtonFeedback, Assembly-CSharp");
        if (fb == null) return;

        int restored = 0;
        foreach (Component feedback in host.GetComponentsInChildren(fb, true))
        {
            // Follow maps the feedback's place under Host Game to the same place in the copy.
            // Nothing has been removed from the copy yet, so the child order still matches.
            Transform associated = Follow(host.transform, feedback.transform, copy.transform);
            if (associated == null) continue;

            FieldInfo baseScale = fb.GetField("_baseScale", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (baseScale != null && baseScale.FieldType == typeof(Vector3))
                associated.localScale = (Vector3)baseScale.GetValue(feedback);

            restored += ResetColors(feedback, fb.GetField("_childImages", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                fb.GetField("_baseImageColors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                host.transform, copy.transform);
            restored += ResetColors(feedback, fb.GetField("_childTmpTexts", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                fb.GetField("_baseTmpTextColors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                host.transform, copy.transform);
            restored += ResetColors(feedback, fb.GetField("_childLegacyTexts", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                fb.GetField("_baseLegacyTextColors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                host.transform, copy.transform);
        }
        if (restored == 0) Log("couldn't read Host Game's normal colours (game update?), the copy may look highlighted");
    }

    private static int ResetColors(Component feedback, FieldInfo graphicsField, FieldInfo colorsField, Transform host, Transform copy)
    {
        if (graphicsField == null || colorsField == null) return 0;
        var graphics = graphicsField.GetValue(feedback) as Array;
        var colors = colorsField.GetValue(feedback) as Color[];
        // The lengths must match because graphic i takes colour i. A field holding a List instead
        // of an array gives null here and restores nothing.
        if (graphics == null || colors == null || graphics.Length != colors.Length) return 0;

        int n = 0;
        for (int i = 0; i < graphics.Length; i++)
        {
            var original = graphics.GetValue(i) as Graphic;
            if (original == null)
            {
                continue;
            }

            Transform c = Follow(host, original.transform, copy);
            if (c == null)
            {
                continue;
            }

            foreach (Component g in c.GetComponents(original.GetType()))
            {
                ((Graphic)g).color = colors[i];
                n++;
                // Only the first graphic of the same type on that object is recoloured.
                break;
            }
        }
        return n;
    }

    /// <summary>A child of the copy at the same place in its own hierarchy as [node] is.</summary>
    private static Transform Follow(Transform root, Transform node, Transform copy)
    {
        var path = new List<int>();
        // Indices are collected from the node up and replayed from the copy down. For example, a
        // node that is child 1 of child 0 of root gives path [1, 0], replayed as
        // GetChild(0).GetChild(1). A node outside root runs into a null parent and gives null.
        for (Transform t = node; t != root; t = t.parent)
        {
            if (t == null) return null;
            path.Add(t.GetSiblingIndex());
        }
        Transform result = copy;
        for (int i = path.Count - 1; i >= 0; i--)
        {
            if (path[i] >= result.childCount) return null;
            result = result.GetChild(path[i]);
        }
        return result;
    }

    // ────────────────────────────────────────────────────────────────────────
    // Size
    // ────────────────────────────────────────────────────────────────────────

    private static void ScaleLayout(LayoutElement le)
    {
        // Only values above zero are scaled, so unset values stay unset. For example, a preferred
        // height of 40 becomes 72.
        if (le.minWidth > 0) le.minWidth *= SizeFactor;
        if (le.minHeight > 0) le.minHeight *= SizeFactor;
        if (le.preferredWidth > 0) le.preferredWidth *= SizeFactor;
        if (le.preferredHeight > 0) le.preferredHeight *= SizeFactor;
    }

    /// <summary>Gives the copy's UIImportance one more than Host Game's.</summary>
    private static void RaiseImportance(GameObject copy, Button host)
    {
        Type type = Type.GetType("UIImportance, Assembly-CSharp");
        if (type == null) return;
        FieldInfo field = type.GetField("importance",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Component onCopy = copy.GetComponent(type);
        Component onHost = host.GetComponent(type);
        if (field == null || field.FieldType != typeof(int) || onCopy == null || onHost == null) return;
        // For example, Host Game at 3 gives the copy 4.
        field.SetValue(onCopy, (int)field.GetValue(onHost) + 1);
    }

    // ────────────────────────────────────────────────────────────────────────
    // Navigation
    // ────────────────────────────────────────────────────────────────────────

    /// <summary>Slots the copy between Host Game and the button above Host Game on the
    /// explicit chain.</summary>
    private static void LinkNavigation(Button copy, Button host)
    {
        Navigation nav = host.navigation;
        // Only explicit chains are rewired. Other modes work out neighbours from the layout
        // themselves.
        if (nav.mode != Navigation.Mode.Explicit) return;

        // Read before nav.selectOnUp is overwritten below.
        Selectable above = nav.selectOnUp;
        // Navigation is a struct, so this is a copy: the invite button takes Host Game's left and
        // right links too. Every change has to be assigned back to take effect.
        Navigation copyNav = nav;
        copyNav.selectOnDown = host;
        copyNav.selectOnUp = above;
        copy.navigation = copyNav;

        nav.selectOnUp = copy;
        host.navigation = nav;

        // The button above, if it led down to Host Game, now leads down to the copy.
        if (above != null)
        {
            Navigation aboveNav = above.navigation;
            if (aboveNav.mode == Navigation.Mode.Explicit && aboveNav.selectOnDown == host)
            {
                aboveNav.selectOnDown = copy;
                above.navigation = aboveNav;
            }
        }
    }

    // ────────────────────────────────────────────────────────────────────────
    // The button's text
    // ────────────────────────────────────────────────────────────────────────

    private static Component FindLabel(GameObject go, string want)
    {
        foreach (Component c in go.GetComponentsInChildren<Component>(true))
        {
            string s = GetText(c);
            if (s != null && Normalize(s) == want) return c;
        }
        return null;
    }

    private static PropertyInfo TextProp(Component c)
    {
        if (c == null) return null;
        PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public, null,
            typeof(string), Type.EmptyTypes, null);
        // Requires a public, non-indexed string text that can be read and written, on a Behaviour.
        // This picks up Unity and TextMeshPro labels without naming their types.
        return p != null && p.CanRead && p.CanWrite && c is Behaviour ? p : null;
    }

    private static string GetText(Component c)
    {
        PropertyInfo p = TextProp(c);
        return p == null ? null : p.GetValue(c, null) as string;
    }

    private static void SetText(Component c, string s) { TextProp(c).SetValue(c, s, null); }

    /// <summary>Scales the font size, and the auto-size ceiling where auto-sizing is on.</summary>
    private static void ScaleFont(Component c)
    {
        PropertyInfo auto = c.GetType().GetProperty("enableAutoSizing");
        // While auto-sizing is on, the font size is chosen between min and max, so the ceiling has
        // to grow as well.
        if (auto != null && auto.PropertyType == typeof(bool) && (bool)auto.GetValue(c, null))
        {
            PropertyInfo max = c.GetType().GetProperty("fontSizeMax");
            if (max != null && max.PropertyType == typeof(float))
                max.SetValue(c, (float)max.GetValue(c, null) * SizeFactor, null);
        }
        PropertyInfo size = c.GetType().GetProperty("fontSize");
        if (size == null || !size.CanWrite) return;
        if (size.PropertyType == typeof(float))
            size.SetValue(c, (float)size.GetValue(c, null) * SizeFactor, null);
        else if (size.PropertyType == typeof(int))
            size.SetValue(c, (int)((int)size.GetValue(c, null) * SizeFactor), null);
    }

    private static string Normalize(string s)
    {
        var sb = new System.Text.StringBuilder();
        bool inTag = false;
        foreach (char c in s)
        {
            // For example, "<b>Host\n  Game</b>" becomes "host game".
            if (c == '<') inTag = true;
            else if (c == '>') inTag = false;
            else if (!inTag) sb.Append(c);
        }
        // Rich-text tags are dropped, and case and runs of spaces, tabs and line breaks
        // don't matter to the comparison.
        return string.Join(" ", sb.ToString().Trim().ToLowerInvariant().Split(new char[] { ' ', '\n', '\t', '\r' },
            StringSplitOptions.RemoveEmptyEntries));
    }

    private static void Dump(Transform root)
    {
        var sb = new System.Text.StringBuilder("[Janus] UI tree:\n");
        DumpNode(root, 0, sb);
        Debug.Log(sb.ToString());
    }

    private static void DumpNode(Transform t, int depth, System.Text.StringBuilder sb)
    {
        string pre = new string(' ', depth * 2);
        RectTransform r = t as RectTransform;
        sb.Append(pre).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (inactive)");
        if (r != null)
            sb.Append(" rect=").Append(r.rect.size).Append(" pos=").Append(r.anchoredPosition)
              .Append(" anchors=").Append(r.anchorMin).Append(r.anchorMax).Append(" scale=").Append(r.localScale);
        sb.Append('\n');

        foreach (Component c in t.GetComponents<Component>())
        {
            if (c == null || c is Transform) continue;
            sb.Append(pre).Append("  - ").Append(c.GetType().FullName);
            string s = GetText(c);
            if (s != null) sb.Append(" text=\"").Append(s.Replace("\n", "\\n")).Append('"');
            Selectable sel = c as Selectable; if (sel != null) sb.Append(" nav=").Append(sel.navigation.mode);
            sb.Append('\n');

            // The same walk up the base types as in ClearEvents, so the dump lists the events that
            // cleaning would look at.
            for (Type ct = c.GetType(); ct != null && ct != typeof(MonoBehaviour); ct = ct.BaseType)
            {
                foreach (FieldInfo f in ct.GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    var ev = f.GetValue(c) as UnityEngine.Events.UnityEventBase;
                    if (ev == null) continue;
                    for (int i = 0; i < ev.GetPersistentEventCount(); i++)
                    {
                        UnityEngine.Object target = ev.GetPersistentTarget(i);
                        sb.Append(pre).Append("      ").Append(f.Name).Append(" -> ")
                          .Append(target == null ? "null" : target.GetType().Name + "(" + target.name + ")")
                          .Append('.').Append(ev.GetPersistentMethodName(i)).Append('\n');
                    }
                }
            }
        }
        foreach (Transform child in t) DumpNode(child, depth + 1, sb);
    }
}
