/*
 * Runs a text script of input commands against Host and writes any report to the given writer. Run
 * splits the text into lines, strips everything after #, and stops once a quit has been requested.
 * Execute chooses a command by the first word. click and hover act on the last active object with
 * the given name. show prints every active object with what it displays, then the clips played
 * since the previous show, and clears that list.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the start's input script, one command a line: wait, move, mouse, hold, release, press,
/// click, hover and show (see the README).
/// </summary>
public class Script
{
    readonly TextWriter output;
    GameObject hovered;

    public Script(TextWriter output) => this.output = output;

    public void Run(string text)
    {
        foreach (var raw in text.Split('\n'))
        {
            // The quit flag is checked before each line, so no command runs after a quit.
            if (Host.QuitRequested) break;
            // Trim also removes the trailing \r that CRLF text leaves after the split on \n.
            var line = raw.Split('#')[0].Trim();
            if (line.Length > 0) Execute(line);
        }
        if (Host.QuitRequested) output.WriteLine("Application quit");
    }

    public void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes "0.5" parse the same on any machine. A missing argument
        // throws IndexOutOfRangeException and text that is not a number throws FormatException.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // The words after the command are rejoined with single spaces, so a name with spaces
        // matches however many spaces the script used.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "wait": Host.Run(Number(1)); break;
            case "move": Host.SetAxis("Move", new Vector2(Number(1), Number(2))); break;
            case "mouse": Host.MousePosition = new Vector2(Number(1), Number(2)); break;
            case "hold": Host.Hold(rest, true); break;
            case "release": Host.Hold(rest, false); break;
            case "press": Host.Press(rest); break;
            case "click": Click(rest); break;
            case "hover": Hover(rest); break;
            case "show": Show(); break;
            default: output.WriteLine($"unknown command: {line}"); break;
        }
    }

    /// <summary>
    /// When several active objects share a name, the one that comes last in Host.Objects wins.
    /// </summary>
    static GameObject Find(string name) => Host.Objects.LastOrDefault(o => o.name == name && o.activeInHierarchy);

    void Click(string name)
    {
        var button = Find(name)?.GetComponent<Button>();
        // A missing object, a missing button and a button that is not interactable all give the
        // same message.
        if (button != null && button.interactable) button.onClick.Invoke();
        else output.WriteLine($"click {name}: no interactable button");
    }

    void Hover(string name)
    {
        var data = new PointerEventData();
        // The previous object gets the exit event before the new one gets enter. Handlers are
        // looked up on parents too, and a name that is not found only sends the exit.
        hovered?.GetComponentInParent<IPointerExitHandler>()?.OnPointerExit(data);
        hovered = Find(name);
        hovered?.GetComponentInParent<IPointerEnterHandler>()?.OnPointerEnter(data);
    }

    void Show()
    {
        output.WriteLine($"== {Host.ActiveScene} t={Time.time:0.00}s timeScale={Time.timeScale}");
        foreach (var o in Host.Objects.Where(o => o.activeInHierarchy))
        {
            var p = o.transform.position;
            var line = $"{o.name} ({p.x:0.00}, {p.y:0.00})";
            output.WriteLine(string.Join(" ", Shown(o).Prepend(line)));
        }
        output.WriteLine("clips: " + string.Join(", ", Host.ClipsPlayed));
        Host.ClipsPlayed.Clear();
    }

    static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

    /// <summary>What the object's components show on screen.</summary>
    static string[] Shown(GameObject o)
    {
        var shown = new System.Collections.Generic.List<string>();
        // A tint is listed only when red, green or blue differs from 1; the alpha is not checked.
        if (o.GetComponent<SpriteRenderer>() is SpriteRenderer r && r.enabled)
            shown.Add($"sprite={r.sprite?.name ?? "none"}" + (r.flipX ? " flipX" : "") + (r.flipY ? " flipY" : "")
                + (r.color.r != 1 || r.color.g != 1 || r.color.b != 1 ? $" tint=({F(r.color.r)},{F(r.color.g)},{F(r.color.b)})" : ""));
        if (o.GetComponent<Image>() is Image image)
            shown.Add($"image{(image.sprite != null ? "=" + image.sprite.name : "")} alpha={F(image.color.a)}");
        if (o.GetComponent<TMP_Text>() is TMP_Text text)
            shown.Add($"text=\"{text.text}\" alpha={F(text.color.a)}");
        if (o.GetComponent<Slider>() is Slider slider)
            shown.Add($"value={F(slider.value)}");
        if (o.GetComponent<CanvasGroup>() is CanvasGroup group)
            shown.Add($"group={F(group.alpha)}");
        if (o.GetComponent<Button>() is Button button)
            shown.Add($"interactable={button.interactable.ToString().ToLowerInvariant()}");
        return shown.ToArray();
    }
}
