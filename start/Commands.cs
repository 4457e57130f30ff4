/*
 * Drives the game from text commands. The constructor resets EngineHost, seeds Unity's random
 * generator so that equal seeds give equal runs, builds either the game or the editor scene, and
 * advances one frame. After that, each Execute call parses one line and acts on it through the
 * first input player, the Input mouse setters, the EventSystem, or reflection over components. Bad
 * arguments are reported on the output writer and do not end the run. Screen renders a plain-text
 * snapshot of the visible UI and the game state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The typed commands of the host: time, the player's buttons and axes, the mouse, clicks and
/// typing on named objects, the screen's texts, and in the editor scene the inspector's fields and
/// buttons.
/// </summary>
public class Commands
{
    /// <summary>
    /// Receives the show output, unknown-command lines and argument errors.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// Chooses which scene is built and enables the set and call commands.
    /// </summary>
    readonly bool editor;

    public Commands(TextWriter output, bool editor, int seed = 0)
    {
        this.output = output;
        this.editor = editor;
        EngineHost.Reset();
        // The same seed gives the same random sequence, so a recorded command list replays
        // identically.
        UnityEngine.Random.InitState(seed);
        // This is set before the scene is built, so scripts that read it as their objects wake see
        // the right mode.
        Application.isEditor = editor;
        if (editor) Scene.BuildEditor();
        else Scene.BuildGame();
        EngineHost.Frame();
    }

    /// <summary>
    /// Runs one command; false once the program should end.
    /// </summary>
    public bool Execute(string line)
    {
        // The line is split on whitespace into at most three words, and the third keeps the rest
        // of the line. For example, "type NameInput Ann Lee" gives "type", "NameInput" and "Ann
        // Lee".
        string[] words = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines do nothing and keep the program running.
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "wait": EngineHost.Run(Number(words[1])); break;
                // The button is down for exactly one EngineHost.Frame and then released.
                case "press": Player.SetButton(words[1], true); EngineHost.Frame(); Player.SetButton(words[1], false); break;
                // For example, "hold <button> 0.5" keeps the button down across
                // EngineHost.Run(0.5) and then releases it.
                case "hold": Player.SetButton(words[1], true); EngineHost.Run(Number(words[2])); Player.SetButton(words[1], false); break;
                case "axis": Player.SetAxis(words[1], Number(words[2])); break;
                // Moving the mouse clears the pointed-at UI object, since the pointer no longer
                // rests on the target of an earlier click or hover.
                case "mouse": Input.SetMousePosition(new Vector3(Number(words[1]), Number(words[2]), 0)); PointAt(null); break;
                case "mousedown": Input.SetMouseButton((int)Number(words[1]), true); break;
                case "mouseup": Input.SetMouseButton((int)Number(words[1]), false); break;
                case "click": Click(Find(words[1])); break;
                case "hover": Hover(Find(words[1])); break;
                case "type": Type(Find(words[1]), words.Length > 2 ? words[2] : string.Empty); break;
                case "show": output.Write(Screen()); break;
                // The when guards make set and call fall through to the default in the game scene,
                // so there they print "unknown command".
                case "set" when editor: SetField(Find(words[1]), words[2]); break;
                case "call" when editor: Call(Find(words[1]), words[2]); break;
                // Returns false at once, without checking QuitRequested.
                case "quit": Application.Quit(); return false;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            output.WriteLine("? " + line.Trim() + ": " + e.Message);
        }
        // The run ends as soon as anything sets EngineHost.QuitRequested, including game code run
        // by this command.
        return !EngineHost.QuitRequested;
    }

    /// <summary>
    /// Every button and axis command acts on player 0.
    /// </summary>
    static Rewired.Player Player { get { return Rewired.ReInput.players.GetPlayer(0); } }

    static float Number(string word)
    {
        // Invariant culture means "0.5" always parses as one half whatever the machine's locale,
        // while "0,5" fails with FormatException.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static GameObject Find(string name)
    {
        // GameObject.Find matches only active objects, which is why the message says "active".
        GameObject found = GameObject.Find(name);
        if (found == null) throw new ArgumentException("no active object named " + name);
        return found;
    }

    /// <summary>
    /// Puts the pointer over a UI object (null: off the UI, where the mouse was moved).
    /// </summary>
    static void PointAt(GameObject target)
    {
        // Does nothing when there is no current EventSystem.
        if (EventSystem.current != null) EventSystem.current.pointerOver = target;
    }

    /// <summary>
    /// Runs one pointer handler; what it throws is logged and the program goes on, as in Unity.
    /// </summary>
    static void Handle(Action handler)
    {
        try
        {
            handler();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static void Click(GameObject target)
    {
        PointAt(target);
        IPointerClickHandler[] handlers = target.GetComponents<IPointerClickHandler>();
        // Each handler receives its own fresh PointerEventData for the current EventSystem.
        foreach (IPointerClickHandler handler in handlers) Handle(() => handler.OnPointerClick(new PointerEventData(EventSystem.current)));
        UnityEngine.UI.Button button = target.GetComponent<UnityEngine.UI.Button>();
        // onClick is invoked directly only when the object has no click handler, so an object
        // whose handlers already run the click does not get it twice.
        if (handlers.Length == 0 && button != null) Handle(button.onClick.Invoke);
    }

    static void Hover(GameObject target)
    {
        PointAt(target);
        // Only enter handlers run; nothing is sent to the object the pointer leaves.
        foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>())
            Handle(() => handler.OnPointerEnter(new PointerEventData(EventSystem.current)));
    }

    static void Type(GameObject target, string text)
    {
        // The first match wins, in this order: TMP input field, slider, legacy input field. An
        // object with none of them raises ArgumentException.
        TMPro.TMP_InputField field = target.GetComponent<TMPro.TMP_InputField>();
        if (field != null)
        {
            field.text = text;
            // onEndEdit is invoked with the new text, as when the user finishes editing, so
            // listeners such as name setters run.
            field.onEndEdit.Invoke(text);
            return;
        }
        UnityEngine.UI.Slider slider = target.GetComponent<UnityEngine.UI.Slider>();
        if (slider != null)
        {
            // The text is parsed as an invariant number, so "type <slider> 7" sets the value to 7.
            slider.value = Number(text);
            return;
        }
        UnityEngine.UI.InputField uiField = target.GetComponent<UnityEngine.UI.InputField>();
        if (uiField == null) throw new ArgumentException(target.name + " takes no typing");
        uiField.text = text;
        uiField.onEndEdit.Invoke(text);
    }

    /// <summary>
    /// The screen: each visible text, each active menu's selection, one line of game state, and a
    /// line for each active enemy, altar and goal door.
    /// </summary>
    public static string Screen()
    {
        StringWriter screen = new StringWriter();
        // Scans every component in the scene and keeps only TMP and legacy UI texts.
        foreach (Component label in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string text = label is TMPro.TextMeshProUGUI pro ? pro.text : label is UnityEngine.UI.Text ui ? ui.text : null;
            // Non-text components have null text and are skipped first, so the cast to Behaviour
            // only ever sees text components. Disabled labels and labels faded out by a parent
            // group are skipped too.
            if (string.IsNullOrEmpty(text) || !((Behaviour)label).enabled || !Visible(label.transform)) continue;
            // Multi-line text is kept on one output line: "A\nB" is written as "A | B".
            screen.WriteLine(label.name + ": " + text.Replace(Environment.NewLine, " | "));
        }
        foreach (MenuController menu in UnityEngine.Object.FindObjectsOfType<MenuController>())
        {
            // Only active menus that have a current selection are listed.
            if (menu.active && menu.currentSelected != null)
                screen.WriteLine("menu " + menu.name + " > " + menu.currentSelected.name);
        }
        screen.WriteLine(StateLine());
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        // Enemies are listed only when a GameManager exists, and only those active in the
        // hierarchy.
        foreach (ActorHealth enemy in game != null ? game.CurrentEnemies.Where(Active) : Enumerable.Empty<ActorHealth>())
            screen.WriteLine("enemy " + Position(enemy) + " health " + enemy.CurrentHealth);
        foreach (AltarController altar in AltarController.Altars.Where(Active))
            screen.WriteLine("altar " + Position(altar) + " souls " + altar.currentSouls + "/" + altar.SoulsToComplete);
        foreach (GoalDoor door in UnityEngine.Object.FindObjectsOfType<GoalDoor>())
            screen.WriteLine("door " + Position(door));
        return screen.ToString();
    }

    static bool Active(Component component)
    {
        // Null entries, destroyed components and objects that are inactive in the hierarchy are
        // left out.
        return component != null && component.gameObject.activeInHierarchy;
    }

    static string Position(Component component)
    {
        Vector3 p = component.transform.position;
        // Each coordinate gets one decimal with a point separator, for example "(1.0, 0.0, -2.5)".
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", p.x, p.y, p.z);
    }

    static bool Visible(Transform transform)
    {
        // Walks from the label up to its root. Any CanvasGroup on the way whose alpha is below
        // 0.01 hides the label.
        for (Transform t = transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 0.01f) return false;
        }
        return true;
    }

    static string StateLine()
    {
        GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
        // Without a GameManager the line starts "state -, level 0".
        string line = "state " + (game != null ? game.gameState.ToString() : "-") + ", level " + (game != null ? game.levelsPassed : 0);
        if (PlayerController.Players.Count > 0)
        {
            PlayerController player = PlayerController.Players[0];
            // Only the first registered player is shown, and its health reads 0 when it has no
            // actorHealth.
            line += ", player " + Position(player) + " health " + (player.actorHealth != null ? player.actorHealth.CurrentHealth : 0);
        }
        int enemies = game != null ? game.CurrentEnemies.Count(Active) : 0;
        int altars = AltarController.Altars.Count(Active);
        // Completed altars are counted among the active ones, giving for example "altars 1/2
        // complete".
        int done = AltarController.Altars.Count(a => Active(a) && a.IsCompleted);
        return line + ", enemies " + enemies + ", altars " + done + "/" + altars + " complete";
    }

    /// <summary>
    /// Sets a field of the first component of the object that has it: text, a number, or a resource
    /// path for an asset.
    /// </summary>
    static void SetField(GameObject target, string fieldAndValue)
    {
        // The rest of the command splits once: "width 12" gives field "width" and value "12". With
        // no value, an empty string is used.
        string[] parts = fieldAndValue.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string value = parts.Length > 1 ? parts[1] : string.Empty;
        foreach (Component component in target.GetComponents<Component>())
        {
            // Inspector.Field resolves the field by name on the component's type, and components
            // without it are passed over.
            FieldInfo field = Inspector.Field(component.GetType(), parts[0]);
            if (field == null) continue;
            // Asset fields load the value as a Resources path. All other fields convert the text
            // with invariant culture, so "3.5" becomes a float 3.5.
            object converted = typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)
                ? Resources.Load(value)
                : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture);
            // Only the first component that has the field is changed, even when later components
            // also have one by that name.
            field.SetValue(component, converted);
            return;
        }
        throw new ArgumentException(target.name + " has no field " + parts[0]);
    }


    /// <summary>
    /// Presses an [Inspector] method's button.
    /// </summary>
    static void Call(GameObject target, string method)
    {
        foreach (Component component in target.GetComponents<Component>())
        {
            // Matches only a public instance method with exactly this name and no parameters.
            MethodInfo info = component.GetType().GetMethod(method.Trim(), BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
            // A matching method is pressed only if it also carries InspectorAttribute; otherwise
            // the search goes on to the next component.
            if (info == null || info.GetCustomAttribute<EasyEditor.InspectorAttribute>() == null) continue;
            info.Invoke(component, null);
            return;
        }
        throw new ArgumentException(target.name + " has no inspector button " + method);
    }
}
