using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part. Loads LoadingScene, then reads typed lines from standard input, each
/// followed by a second of frames: `Type.Method args`, `Type[N].Method args`, `press Action [frames]`, `frames N`,
/// `show`, `quit`.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Install();
        SceneManager.LoadScene("LoadingScene");
        EngineLoop.Run(30);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            try
            {
                Execute(Split(line));
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
            EngineLoop.Run(30);
        }
    }

    static void Execute(List<string> words)
    {
        switch (words[0])
        {
            case "press":
                EngineLoop.Press(words[1], words.Count > 2 ? int.Parse(words[2]) : 1);
                return;
            case "frames":
                EngineLoop.Run(int.Parse(words[1]));
                return;
            case "show":
                Show();
                return;
        }
        Match m = Regex.Match(words[0], @"^(\w+)(?:\[(\d+)\])?\.(\w+)$");
        if (!m.Success)
        {
            Console.WriteLine("Unknown command: " + string.Join(" ", words));
            return;
        }
        Call(m.Groups[1].Value, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0, m.Groups[3].Value, words.Skip(1).ToList());
    }

    /// <summary>Calls a method (public or not) on the index-th active component of the type, as a click or an engine message does
    /// (on a hidden one of the scene's when none is active).</summary>
    static void Call(string typeName, int index, string methodName, List<string> args)
    {
        Type type = Assembly.Load("Game").GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).FirstOrDefault(t => t.Name == typeName);
        if (type == null)
        {
            Console.WriteLine("No type " + typeName);
            return;
        }
        Component[] found = ActiveComponents().Where(type.IsInstanceOfType).ToArray();
        if (found.Length == 0)
        {
            // A button of an open screen may call a hidden screen's method (its Open).
            found = Scenes.built.SelectMany(go => go.GetComponentsInChildren<Component>(true)).Where(type.IsInstanceOfType).ToArray();
        }
        if (index >= found.Length)
        {
            Console.WriteLine("No active " + typeName + "[" + index + "]");
            return;
        }
        MethodInfo method = null;
        for (Type t = type; method == null && t != null; t = t.BaseType)
        {
            method = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(mi => mi.Name == methodName && args.Count <= mi.GetParameters().Length
                    && mi.GetParameters().Skip(args.Count).All(p => p.IsOptional));
        }
        if (method == null)
        {
            Console.WriteLine("No method " + typeName + "." + methodName + " taking " + args.Count + " arguments");
            return;
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(method.IsStatic ? null : found[index], values);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        if (type == typeof(PointerEventData) || type == typeof(BaseEventData))
        {
            // A click of the named button (Left, Right, Middle) where the mouse rests.
            return new PointerEventData(EventSystem.current)
            {
                button = (PointerEventData.InputButton)Enum.Parse(typeof(PointerEventData.InputButton), text, true),
                position = Input.mousePosition,
                pressPosition = Input.mousePosition
            };
        }
        if (type == typeof(Vector2) || type == typeof(Vector3))
        {
            float[] xyz = text.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).Concat(new[] { 0f }).ToArray();
            return type == typeof(Vector2) ? new Vector2(xyz[0], xyz[1]) : new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The screen as text: every active, non-empty text component under its object's path.</summary>
    static void Show()
    {
        foreach (Component c in ActiveComponents())
        {
            string text = c is TMPro.TMP_Text tmp && tmp.isActiveAndEnabled ? tmp.text
                : c is UnityEngine.UI.Text ui && ui.isActiveAndEnabled ? ui.text : null;
            if (!string.IsNullOrEmpty(text))
            {
                Console.WriteLine(PathOf(c.transform) + ": " + text.Replace("\n", "\\n"));
            }
        }
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The components of the active objects, depth first from the roots in order.</summary>
    static IEnumerable<Component> ActiveComponents()
    {
        return UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(go => go.transform.parent == null)
            .SelectMany(go => go.GetComponentsInChildren<Component>());
    }

    /// <summary>Splits on spaces; "double quoted" words may hold spaces.</summary>
    static List<string> Split(string line)
    {
        return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
    }
}
