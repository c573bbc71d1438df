// The start: loads the first scene (default Home; a second argument seeds Random) and runs the player loop on commands read from
// standard input, one a line (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static List<GameObject> shown = new List<GameObject>();

    public static void Main(string[] args)
    {
        // Both the current thread and new threads use the invariant culture, so "0.5" parses as a
        // half and Show prints times and positions with a dot on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
        // Scene builders have to be registered before LoadScene asks for one by name.
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Home");
        // One frame runs before the first command is read, as one does after every click and
        // press.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped and are not echoed.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // Only these errors are printed as a "?" line, and the loop goes on. For example,
            // "click 1" has no Y, so words[2] throws IndexOutOfRangeException. Any other exception
            // ends the program.
            try { Run(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("? " + e.Message); }
        }
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "click":
                // X and Y are world coordinates, turned into a screen point through the main
                // camera before the click.
                Input.Click(Camera.main.WorldToScreenPoint(new Vector3(float.Parse(words[1]), float.Parse(words[2]))));
                Engine.Frame();
                break;
            case "press":
                // A number picks from the list made by the last show. Before any show the list is
                // empty, and its indexer throws ArgumentOutOfRangeException, which is an
                // ArgumentException, so it is reported like the others.
                var target = int.TryParse(words[1], out int n) ? shown[n] : GameObject.Find(words[1]);
                if (target == null || !target.activeInHierarchy) throw new ArgumentException("no active object " + words[1]);
                // With a method name, that message is sent, with the optional fourth word as its
                // argument, instead of pressing the button.
                if (words.Length > 2) target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                else (target.GetComponent<Button>() ?? throw new ArgumentException(target.name + " is not a button")).onClick.Invoke();
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(float.Parse(words[1]));
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("? commands: click X Y | press TARGET [METHOD [ARG]] | wait SECONDS | show");
                break;
        }
    }

    /// <summary>The numbered dump of the active objects: what a renderer would draw.</summary>
    public static string Show()
    {
        // Each show renumbers from zero in depth-first order: a root is [0] and its first active
        // child is [1].
        shown = new List<GameObject>();
        var text = new System.Text.StringBuilder($"scene {SceneManager.GetActiveScene().name}, {Time.time:0.00} s\n");
        void Walk(GameObject go, int depth)
        {
            // An inactive object is left out together with its whole subtree.
            if (!go.activeSelf) return;
            var t = go.transform;
            text.Append($"[{shown.Count}] {new string(' ', depth * 2)}{go.name} {t.position}");
            shown.Add(go);
            if (t.localScale != Vector3.one) text.Append($" scale {t.localScale}");
            if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sr && sr.sprite != null)
                text.Append($" sprite {sr.sprite.name}" + (sr.color != Color.white ? $" {sr.color}" : ""));
            if (go.GetComponent<Image>() is Image image && image.sprite != null) text.Append($" image {image.sprite.name}");
            if (go.GetComponent<TMP_Text>() is TMP_Text label && label.text != "") text.Append($" \"{label.text}\"");
            text.Append('\n');
            foreach (Transform child in t) Walk(child.gameObject, depth + 1);
        }
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Walk(root, 0);
        return text.ToString();
    }
}
