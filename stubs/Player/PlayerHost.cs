// Stand-in for the Unity player: it starts the game as Unity's first scene does, runs frames, feeds the input,
// and lists what is on screen instead of drawing it. The tests drive the game through it too.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public class PlayerHost
{
    public PlayerHost()
    {
        Engine.Reset();
        new GameObject("GameRoot").AddComponent<GameRoot>();
        Frame();
    }

    public void Frame() { Engine.RunFrame(); }
    public void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
    /// <summary>
    /// Time is counted in frames at 30 a second, with at least one frame: Wait(0.5f) runs 15 and
    /// Wait(0.01f) runs one, whereas the Unity player runs its frames in real time.
    /// </summary>
    public void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds * 30))); }
    public void Move(float x, float y) { Input.SetMouse(new Vector3(x, y, 0)); Frame(); }
    public void Down(float x, float y, bool right = false) { Input.SetMouse(new Vector3(x, y, 0)); Input.SetButton(right ? 1 : 0, true); Frame(); }
    public void Up(float x, float y, bool right = false) { Input.SetMouse(new Vector3(x, y, 0)); Input.SetButton(right ? 1 : 0, false); Frame(); }
    public void Click(float x, float y, bool right = false) { Move(x, y); Down(x, y, right); Up(x, y, right); }
    public void Key(string name)
    {
        KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        Input.SetKey(k, true);
        Frame();
        Input.SetKey(k, false);
        Frame();
    }
    public void Type(string text) { Input.SetString(text.Replace("\\b", "\b")); Frame(); }
    /// <summary>
    /// Unity calls OnApplicationPause by itself when the application is paused or resumed; here it
    /// comes only from this command, through Engine.Broadcast, followed by one frame.
    /// </summary>
    public void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); Frame(); }

    // One command; false when the program should end.
    public bool Run(string line)
    {
        string[] w = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return !Application.IsQuitting;
        string cmd = w[0].ToLowerInvariant();
        bool right = w[w.Length - 1].ToLowerInvariant() == "right";
        try
        {
            switch (cmd)
            {
                case "move": Move(Num(w[1]), Num(w[2])); break;
                case "click": Click(Num(w[1]), Num(w[2]), right); break;
                case "down": Down(Num(w[1]), Num(w[2]), right); break;
                case "up": Up(Num(w[1]), Num(w[2]), right); break;
                case "key": Key(w[1]); break;
                case "type": Type(line.Trim().Substring(4).TrimStart()); break;
                case "wait": Wait(Num(w[1])); break;
                case "pause": Pause(w[1].ToLowerInvariant() == "on"); break;
                case "show": Console.Write(Show()); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line.Trim()); break;
            }
        }
        catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is ArgumentException)
        {
            Console.WriteLine("bad command: " + line.Trim());
        }
        return !Application.IsQuitting;
    }
    static int Round(float f) { return (int)Math.Round(f); }
    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // One line per visible object, depth-first from the roots: path, position, size, frame, alpha, text.
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject o in Engine.AllObjects)
            if (o.transform.parent == null) Show(o, "", sb);
        return sb.ToString();
    }
    void Show(GameObject o, string path, StringBuilder sb)
    {
        if (!o.active) return;
        path = path.Length == 0 ? o.name : path + "/" + o.name;
        Renderer r = o.renderer;
        TextMesh text = o.GetComponent<TextMesh>();
        float alpha = r == null || r.sharedMaterial == null ? 1 : r.sharedMaterial.color.a;
        if (r != null && r.enabled && alpha > 0.01f)
        {
            Bounds b = r.bounds;
            bool hasText = text != null && !string.IsNullOrEmpty(text.text);
            if (b.size.x > 0 || b.size.y > 0 || hasText)
            {
                Vector3 p = o.transform.position;
                sb.AppendFormat("{0} ({1}, {2}) {3}x{4}", path, Round(p.x), Round(p.y), Round(b.size.x), Round(b.size.y));
                if (text == null)
                    foreach (Component c in o.GetComponents(typeof(Component)))
                    {
                        PropertyInfo f = c.GetType().GetProperty("Frame", BindingFlags.Public | BindingFlags.Instance);
                        if (f != null && f.PropertyType == typeof(int)) { sb.Append(" frame " + f.GetValue(c, null)); break; }
                    }
                sb.AppendFormat(CultureInfo.InvariantCulture, " a={0:F2}", alpha);
                if (text != null) sb.Append(" \"" + (text.text ?? "").Replace("\n", "\\n") + "\"");
                sb.AppendLine();
            }
        }
        foreach (Transform child in o.transform) Show(child.gameObject, path, sb);
    }
}
