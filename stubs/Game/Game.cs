// Stand-in for the game's own classes (Assembly-CSharp), and Screens, which opens and closes its
// screens for the host (example/).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// The FEELING LUCKY? start screen that the game opens on.
public class OfflineSplashCoinFlip : MonoBehaviour
{
    public void LoadNextScene()
    {
        Destroy(gameObject);
        Debug.Log("[Game] the main menu shows");
    }
}

// On the host game screen only; the main menu has none.
public class LobbyManager : MonoBehaviour
{
    // Stands in for the platform's invite overlay.
    public void InviteFriend() { Debug.Log("[Game] the invite overlay opened for an invite"); }

    public void HostGame() { Debug.Log("[Game] hosting a game"); }
}

// The game's own component on the host game screen.
public class InviteFriendsButton : MonoBehaviour { }

public class UIImportance : MonoBehaviour
{
    public int importance;
}

// Keeps a button's normal looks, and shows it highlighted, larger and in other colours, while
// it is selected.
public class UIButtonFeedback : MonoBehaviour
{
    private Vector3 _baseScale;
    private Image[] _childImages;
    private Color[] _baseImageColors;
    private Text[] _childLegacyTexts;
    private Color[] _baseLegacyTextColors;
    public UnityEvent onSelect = new UnityEvent();

    private void Awake()
    {
        _baseScale = transform.localScale;
        _childImages = GetComponentsInChildren<Image>(true);
        _baseImageColors = System.Array.ConvertAll(_childImages, g => g.color);
        _childLegacyTexts = GetComponentsInChildren<Text>(true);
        _baseLegacyTextColors = System.Array.ConvertAll(_childLegacyTexts, g => g.color);
    }

    public void Highlight()
    {
        transform.localScale = _baseScale * 1.1f;
        foreach (Image i in _childImages) i.color = new Color(1, 0.8f, 0, 1);
        foreach (Text t in _childLegacyTexts) t.color = new Color(0, 0, 0, 1);
    }
}

public static class Screens
{
    public static void OpenSplash()
    {
        new GameObject("Splash").AddComponent<OfflineSplashCoinFlip>();
        Debug.Log("[Game] the FEELING LUCKY? start screen shows");
    }

    public static void ResetInput()
    {
        InputSystem.settings = new InputSettings();
        Debug.Log("[Game] new Input System settings");
    }

    // A Canvas with the lobby, and a vertical menu of PRIVATE LOBBY, HOST GAME and BACK.
    public static void OpenHost(string label)
    {
        var canvas = new GameObject("HostGameCanvas", typeof(RectTransform), typeof(LobbyManager), typeof(InviteFriendsButton));
        var menu = new GameObject("Menu", typeof(RectTransform), typeof(VerticalLayoutGroup));
        menu.transform.SetParent(canvas.transform, false);
        Button lobby = MakeButton(menu, "PrivateLobby", "PRIVATE LOBBY");
        Button host = MakeButton(menu, "HostGame", label);
        Button back = MakeButton(menu, "Back", "BACK");
        Chain(lobby, null, host);
        Chain(host, lobby, back);
        Chain(back, host, null);

        host.gameObject.AddComponent<LayoutElement>().preferredHeight = 60;
        host.gameObject.AddComponent<UIImportance>().importance = 3;
        host.gameObject.AddComponent<EventTrigger>();
        host.onClick.AddPersistentCall(canvas.GetComponent<LobbyManager>(), "HostGame");
        var feedback = host.gameObject.AddComponent<UIButtonFeedback>();
        feedback.onSelect.AddPersistentCall(feedback, "Highlight");
        // HOST GAME is selected when the screen opens.
        feedback.onSelect.Invoke();
        Debug.Log("[Game] the host game screen shows");
    }

    public static void CloseHost()
    {
        foreach (LobbyManager lobby in Object.FindObjectsByType<LobbyManager>(FindObjectsSortMode.None))
            Object.Destroy(lobby.gameObject);
    }

    private static Button MakeButton(GameObject menu, string name, string label)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(menu.transform, false);
        go.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.3f, 1);
        var text = new GameObject("Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        text.transform.SetParent(go.transform, false);
        text.text = label;
        text.fontSize = 32;
        return go.GetComponent<Button>();
    }

    private static void Chain(Button b, Button up, Button down)
    {
        b.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = up, selectOnDown = down };
    }
}
